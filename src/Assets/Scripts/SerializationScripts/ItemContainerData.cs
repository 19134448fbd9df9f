/*
 * Saves and restores an item container's inventory slots. InitDataFromObject takes the slot list
 * from the ItemContainer component and adds this record to the scene data. InitObjectFromData puts
 * the slots back and reinitializes the container. UpdateDataInternal reads the list again so the
 * record matches the component.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ItemContainerData : SaveData
    {
        [JsonProperty]
        public List<InventorySlot> Slots;

        public ItemContainerData() { }

        public ItemContainerData(string uid) : base(uid) { }

        public override void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform)
        {
            Slots = gameObject.GetComponent<ItemContainer>().Inventory.Slots;
            sceneData.ItemContainerData.Add(this);
            base.InitDataFromObject(sceneData, gameObject, prefabPath, prefabGuid, hasTransform);
        }

        public override bool InitObjectFromData(GameObject gameObject)
        {
            // If the base restore fails, the container is left untouched and the failure is passed
            // up.
            if (!base.InitObjectFromData(gameObject))
            {
                return false;
            }

            ItemContainer container = gameObject.GetComponent<ItemContainer>();
            // The loaded slots go in first, then the inventory is initialized, then the container.
            container.Inventory.Slots = Slots;
            container.Inventory.Initialize();
            container.Initialize();
            return true;
        }

        public override void UpdateDataInternal()
        {
            base.UpdateDataInternal();
            Slots = GameObject.GetComponent<ItemContainer>().Inventory.Slots;
        }
    }
}
