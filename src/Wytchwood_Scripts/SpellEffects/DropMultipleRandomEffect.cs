/*
 * Knocks a number of random items out of an inventory as soon as the spell starts. On the player
 * it draws from the hidden inventory, and elsewhere from the object's Inventory. Each pass picks
 * an eligible slot, scatters one item from it through the loot manager and takes one away from the
 * slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public class DropMultipleRandomEffect : SpellEffect
    {
        private Inventory targetInventory;
        private HiddenPlayerInventory hiddenPlayerInventory;
        private Inventory targInv;

        protected override void SpellAwake()
        {
            base.SpellAwake();

            // The player still needs an Inventory component, because the check below runs on the
            // player as well.
            if (gameObject == Player.Instance.gameObject)
            {
                hiddenPlayerInventory = GetComponent<HiddenPlayerInventory>();
            }

            targetInventory = GetComponent<Inventory>();
            if (targetInventory == null)
            {
                Debug.LogError(gameObject.name + " does not have an inventory. Ending SpellEffect");
                OnEffectEnd();
                return;
            }

            // Mathf.RoundToInt rounds halves to the even number, so severity 2.5 gives 2 drops and
            // 3.5 gives 4.
            int dropCount = Mathf.RoundToInt(currentSpellEffectProperties.severity);


            // A slot is picked again on each pass, so one stack can lose several items, and a
            // stack that has been emptied no longer qualifies; when nothing qualifies, the pass
            // does nothing.
            for (var i = 0; i < dropCount; i++)
            {
                var randomSlot = hiddenPlayerInventory ? GetRandomInventoryItemInHiddenInventory() : GetRandomInventoryItem();
                var item = randomSlot != null ? randomSlot.Item : null;
                if (item != null)
                {
                    LootManager.Instance.Explode(transform.position, item.gameObject, 1, false, -1);
                    InventoryManager.Instance.RemoveQuantityFromSlot(randomSlot, 1);
                }
            }
        }

        public InventorySlot GetRandomInventoryItem()
        {
            List<InventorySlot> allLoot = new List<InventorySlot>();
            int length;
            foreach (InventorySlot loot in targetInventory.Slots)
            {
                // A slot qualifies when it holds at least one item that is not the firefly
                // lantern, which is never dropped.
                if (!loot.IsEmpty && loot.Quantity > 0 &&
                    !string.Equals(loot.ItemName, Engine.Instance.SpecialItems.FireflyLantern.name))
                {
                    allLoot.Add(loot);
                }
            }

            // Random.Range(0, 0) returns 0 on an empty list, so the count check below is what
            // keeps the index in range and returns null instead.
            length = Random.Range(0, allLoot.Count);

            return allLoot.Count > 0 ? allLoot[length] : null;
        }

        public InventorySlot GetRandomInventoryItemInHiddenInventory()
        {
            List<InventorySlot> allLoot = new List<InventorySlot>();
            int length;
            foreach (InventorySlot loot in hiddenPlayerInventory.Slots)
            {
                if (!loot.IsEmpty && loot.Quantity > 0 &&
                    !string.Equals(loot.ItemName, Engine.Instance.SpecialItems.FireflyLantern.name))
                {
                    allLoot.Add(loot);
                }
            }

            length = Random.Range(0, allLoot.Count);

            return allLoot.Count > 0 ? allLoot[length] : null;
        }

        public override void Reset()
        {
            base.Reset();
        }
    }
}
