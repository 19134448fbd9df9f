/*
 * Fires the behavior while the player's inventory holds a chosen item. OnEnable resolves the
 * InventoryItem component from a prefab found by Guid. Initialize triggers at once if the player
 * already has the item and subscribes to the global item added and removed events; Cleanup
 * unsubscribes. Both happen only when an item was resolved.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Wytchwood
{
    [Serializable]
    [JsonObject (MemberSerialization = MemberSerialization.OptOut)]
    public class WitchItemTrigger : BehaviorTrigger  
    {
        /// <summary>
        /// Not serialized; it is rebuilt from ItemPrefabGuid in OnEnable.
        /// </summary>
        [JsonIgnore]
        public InventoryItem Item;

        [Obsolete("Not used, but leaving in for now")]
        public string ItemPrefabPath;
        public string ItemPrefabGuid;

        public override void Initialize(Behavior behavior)
        {
            base.Initialize(behavior);

            if (Item != null)
            {
                // This check matches by item name, while the event handlers compare the item
                // object itself.
                if (InventoryManager.Instance.Contains(Item.name, false, PlayerCharacter.Instance.Inventory)) 
                {
                    OnEvent_Trigger();
                }

                InventoryManager.Event_ItemAdded.AddListener(OnItemAdded);
                InventoryManager.Event_ItemRemoved.AddListener(OnItemRemoved);
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();

            if (Item != null)
            {
                InventoryManager.Event_ItemAdded.RemoveListener(OnItemAdded);
                InventoryManager.Event_ItemRemoved.RemoveListener(OnItemRemoved);
            }
        }

        public override void OnEnable(Behavior behavior)
        {
            base.OnEnable(behavior);

            if (!string.IsNullOrEmpty(ItemPrefabGuid))
            {
                // new Guid throws if the stored text is not a valid Guid.
                GameObject go = Engine.Instance.FindPrefabByGuid(new Guid(ItemPrefabGuid));
                if (go != null)
                {
                    Item = go.GetComponent<InventoryItem>();
                }
                else
                {
                    Debug.LogError("Could not find InventoryItem by Guid.");
                }
            }
        }

        private void OnItemAdded(InventoryItem item, Inventory inventory, int quantity)
        {
            // Any positive addition of this item to the player's inventory fires, even if the
            // player already held some.
            if (inventory == PlayerCharacter.Instance.Inventory && item == Item && quantity > 0)
            {
                OnEvent_Trigger();
            }
        }

        private void OnItemRemoved(InventoryItem item, Inventory inventory, int quantity)
        {
            Debug.Log("test");
            // Undo waits until no item of that name remains: removing 1 of 3 keeps the trigger,
            // and removing the last one undoes it.
            if (inventory == PlayerCharacter.Instance.Inventory && item == Item && quantity > 0 && !InventoryManager.Instance.Contains(item.name, false, inventory))
            {
                OnEvent_UndoTrigger();
            }
        }

        protected override string GetHelpBoxText()
        {
            return "The behavior will be triggered while the Witch has the Item it its inventory.";
        }
    }
}
