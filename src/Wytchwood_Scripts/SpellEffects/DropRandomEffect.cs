/*
 * When the effect starts, the host drops one randomly chosen non-quest item from its inventory,
 * and one unit is removed from that slot. The player draws from its HiddenPlayerInventory. Other
 * hosts need an Inventory; without one, or with no eligible item, the effect ends at once.
 */
using System.Collections.Generic;
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class DropRandomEffect : SpellEffect
    {
        private Inventory targetInventory;

        protected override void SpellAwake()
        {
            base.SpellAwake();

            if (gameObject == Player.Instance.gameObject)
            {
                targetInventory = GetComponent<HiddenPlayerInventory>();
            }
            else
            {
                targetInventory = GetComponent<Inventory>();
                if (targetInventory == null)
                {
                    Debug.LogError(gameObject.name + " does not have an inventory. Ending SpellEffect");
                    OnEffectEnd();
                    return;
                }
            }

            List<InventorySlot> allLoot = new List<InventorySlot>();
            foreach (InventorySlot loot in targetInventory.Slots)
            {
                if (!loot.IsEmpty && !loot.Item.QuestItem)
                {
                    allLoot.Add(loot);
                }
            }

            if (allLoot.Count == 0)
            {
                Debug.LogError(gameObject.name + " No valid item in inventory. Ending SpellEffect");
                OnEffectEnd();
                return;
            }

            // Integer Random.Range excludes the upper bound: with 3 eligible slots the index is 0,
            // 1 or 2, each equally likely.
            int rand = Random.Range(0, allLoot.Count);

            int dropCount = 1;
            // Every pass uses the same chosen slot, so a larger dropCount would take several units
            // from that one slot.
            for (var i = 0; i < dropCount; i++)
            {
                LootManager.Instance.Explode(transform.position, allLoot[rand].Item.gameObject, 1, false, -1);
                InventoryManager.Instance.RemoveQuantityFromSlot(allLoot[rand], 1);
            }
        }

        public override void Reset()
        {
            base.Reset();
        }
    }
}
