using UnityEngine;
using Wytchwood.Extensions;


namespace Wytchwood
{
    public class Loot : MonoBehaviour
    {
        public LootTable LootTable;

        public BarkEntry failedLootingBark;

        public int lootPriority;

        private bool disableInteractionLooting;

        public bool DisableInteractionLooting { get { return disableInteractionLooting; } }
        private LootDropConditions lootDropConditions;
        public LootDropConditions LootDropConditions { get { return lootDropConditions; } }

        /// <summary>
        /// Destroy the loot container when looting is complete
        /// </summary>
        public bool DestroyOnLoot;

        private void Awake()
        {
            lootDropConditions = GetComponent<LootDropConditions>();

            if (GetComponent<InventoryItem>())
            {
                disableInteractionLooting = true;
            }
        }

        /// <summary>
        /// Return true if the loot conditions have been met for dropping
        /// </summary>
        public bool CanDrop()
        {
            if (lootDropConditions != null)
            {
                if (!lootDropConditions.MeetsConditions())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Return true if this has loot that can be retrieved
        /// </summary>
        public bool Lootable()
        {
            if (LootTable.Entries.Count == 0)
            {
                return true;
            }

            foreach (var entry in LootTable.Entries)
            {
                //if there are no conditions on this item, it is lootable as each time we loot we will pick something of greater chance than 0
                if (entry.Conditions.Count == 0)
                {
                    return true;
                }

                foreach(var condition in entry.Conditions)
                {
                    if(condition.MeetsCondition(gameObject, LootTable, entry, true))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void SetDisableInteractionLooting()
        {
            disableInteractionLooting = true;
        }
    }
}
