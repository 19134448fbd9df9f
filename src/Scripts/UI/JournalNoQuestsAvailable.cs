using UnityEngine;

namespace Wytchwood
{
    /// <summary>
    /// Displays when no Quests are available in the journal
    /// </summary>
    public class JournalNoQuestsAvailable : MonoBehaviour
    {
        
    }
}
