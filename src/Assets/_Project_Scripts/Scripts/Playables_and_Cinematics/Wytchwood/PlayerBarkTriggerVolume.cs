/*
 * When the player enters this trigger, a bark is sent to the player through the game UI's add-bark
 * event: a random entry from the assigned table, or else the single assigned entry.
 */
using Newtonsoft.Json;
using Wytchwood.Extensions;

using UnityEngine;

namespace Wytchwood
{
    public class PlayerBarkTriggerVolume : MonoBehaviour
    {
        public BarkTable BarkTable;
        public string Bark;
        public BarkEntry BarkEntry;

        // for barks with a counter:

        public ComparisonType ComparisonType;
        public string counter;
        public int targetConditionValue;

        void OnTriggerEnter(Collider other)
        {
            // Only the player's own object fires a bark; every other collider is ignored.
            if (other.gameObject == Player.Instance.gameObject)
            {
                // The table wins over BarkEntry, but a missing or empty table falls back to the
                // single entry.
                if (BarkTable != null && BarkTable.BarkEntries.Count > 0) {
                    UIGame.Instance.Event_AddBark.Run(BarkTable.BarkEntries.GetRandomElement(), Player.Instance.gameObject, true);
                }
                else if (BarkEntry!= null)
                {
                    UIGame.Instance.Event_AddBark.Run(BarkEntry, Player.Instance.gameObject, true);
                }
            }
        }
    }
}
