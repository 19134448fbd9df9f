/*
 * Saves and restores a LootDropConditions component's daily drop record: the last day something
 * dropped and how many drops happened that day. UpdateFrom copies both values from the component
 * on registration and on update. They are written back onto the component once the base restore
 * succeeds.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class LootConditionsData : SaveData
    {
        /// <summary>
        /// A loaded record that lacks this property keeps -1 instead of 0.
        /// </summary>
        [JsonProperty]
        public int LastDayDropped = -1;

        [JsonProperty]
        public int DropCountThisDay;

        public LootConditionsData() { }

        public LootConditionsData(string uid) : base(uid) { }

        public override void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform)
        {
            UpdateFrom(gameObject.GetComponent<LootDropConditions>());
            sceneData.LootConditionsData.Add(this);
            base.InitDataFromObject(sceneData, gameObject, prefabPath, prefabGuid, hasTransform);
        }

        public override bool InitObjectFromData(GameObject gameObject)
        {
            if (!base.InitObjectFromData(gameObject))
            {
                return false;
            }

            LootDropConditions conditions = gameObject.GetComponent<LootDropConditions>();
            // Both values are restored together, so the drop count stays paired with the day it
            // was counted for.
            conditions.lastDayDropped = LastDayDropped;
            conditions.dropCountThisDay = DropCountThisDay;
            return true;
        }

        public override void UpdateDataInternal()
        {
            base.UpdateDataInternal();
            UpdateFrom(GameObject.GetComponent<LootDropConditions>());
        }

        void UpdateFrom(LootDropConditions conditions)
        {
            LastDayDropped = conditions.lastDayDropped;
            DropCountThisDay = conditions.dropCountThisDay;
        }
    }
}
