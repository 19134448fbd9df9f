using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    // Barks to pick one from at random.
    [CreateAssetMenu(menuName = "Wytchwood/Bark Table")]
    public class BarkTable : ScriptableObject
    {
        public List<BarkEntry> BarkEntries = new List<BarkEntry>();
    }
}
