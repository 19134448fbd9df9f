using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    // Names of the items a character harvested, to be put in storage.
    public class TrackHarvestedItems : MonoBehaviour
    {
        public List<string> Harvested = new List<string>();
    }
}
