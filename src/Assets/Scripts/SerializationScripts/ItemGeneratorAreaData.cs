/*
 * Saves and restores an ItemGeneratorArea's generated object positions and the day and time of its
 * last respawn. Capturing, both at registration and on update, goes through UpdateFrom. Restoring
 * writes the three values back to the component, but only after the base data restores
 * successfully.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ItemGeneratorAreaData : SaveData
    {
        /// <summary>
        /// Starts empty, so a record loaded from JSON without this property still has a non-null
        /// list.
        /// </summary>
        [JsonProperty]
        public List<Vector3> ObjectPositions = new List<Vector3>();

        [JsonProperty]
        public int LastRespawnDay;

        [JsonProperty]
        public float LastRespawnTime;

        public ItemGeneratorAreaData() { }

        public ItemGeneratorAreaData(string uid) : base(uid) { }

        public override void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform)
        {
            UpdateFrom(gameObject.GetComponent<ItemGeneratorArea>());
            sceneData.ItemGeneratorAreaData.Add(this);
            base.InitDataFromObject(sceneData, gameObject, prefabPath, prefabGuid, hasTransform);
        }

        public override bool InitObjectFromData(GameObject gameObject)
        {
            if (!base.InitObjectFromData(gameObject))
            {
                return false;
            }

            ItemGeneratorArea area = gameObject.GetComponent<ItemGeneratorArea>();
            // A new list is built here, so the area and this record never share one list object.
            // Later changes to either one leave the other alone.
            area.objectPositions = new List<Vector3>(ObjectPositions);
            area.lastRespawnDay = LastRespawnDay;
            area.lastRespawnTime = LastRespawnTime;
            return true;
        }

        public override void UpdateDataInternal()
        {
            base.UpdateDataInternal();
            UpdateFrom(GameObject.GetComponent<ItemGeneratorArea>());
        }

        void UpdateFrom(ItemGeneratorArea area)
        {
            // Copies in the other direction too, so the saved positions stay fixed until the next
            // update.
            ObjectPositions = new List<Vector3>(area.objectPositions);
            LastRespawnDay = area.lastRespawnDay;
            LastRespawnTime = area.lastRespawnTime;
        }
    }
}
