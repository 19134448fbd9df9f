/*
 * Asset of player defaults: inventory slot counts, the house scene and respawn entrance, light
 * intensities, swap-cancel distance, the watering-can limit and the death-drop rules.
 */
using UnityEngine;

namespace Wytchwood
{
    public class PlayerSettings : ScriptableObject
    {
        [Tooltip("Amount of slots availible in the itembar")]
        public int playerInventorySlots = 8;
        [Tooltip("Amount of slots availible in the implements menu")]
        public int playerToolInventSlots = 24;

        public string WitchHouseScene = "witchhouse_house", WitchHouseRespawnEntrance = "chair";

        public float PlayerLightIntensity = 2f;
        public float PlayerLightPassiveIntensity = 0.1f;

        [Tooltip("The amount of distance a player has to walk before canceling item swapping on the hotbar")]
        public float CancelSwapDistance = 1f;

        [Tooltip("The maximum number of times a Watering Can can be used in one day")]
        public int MaxWateringCanUses = 3;

        /// <summary>
        /// The death-drop rules are two values, a fraction and a count, defaulting to 0.3 and 15.
        /// </summary>
        public float PercentageOfItemsDroppedOnDeath = .3f;
        public int MaxItemsDroppedOnDeath = 15;
    }
}
