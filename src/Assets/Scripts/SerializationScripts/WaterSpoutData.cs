/*
 * Saves the day from which a WaterSpout can be used again, and restores it on load. On restore, if
 * that day is later than the day in the saved TimeData, a BlockItemPickup component is added to
 * the spout's GameObject.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WaterSpoutData : SaveData
    {
        [JsonProperty]
        public int UsableOnDay;

        public WaterSpoutData() { }

        public WaterSpoutData(string uid) : base(uid) { }
        
        public override void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform)
        {
            // Needs a WaterSpout on the object; this entry joins sceneData.WaterSpoutData before
            // the base initialisation runs.
            var spout = gameObject.GetComponent<WaterSpout>();

            UsableOnDay = spout.UsableOnDay;
            
            sceneData.WaterSpoutData.Add(this);
            base.InitDataFromObject(sceneData, gameObject, prefabPath, prefabGuid, hasTransform);
        }

        public override bool InitObjectFromData(GameObject gameObject)
        {
            if(!base.InitObjectFromData(gameObject))
            {
                return false;
            }

            var spout = gameObject.GetComponent<WaterSpout>();
            // Relies on a TimeData entry stored under the key "time".
            var timeData = SaveManager.Instance.GetData<TimeData>("time");

            spout.UsableOnDay = UsableOnDay;

            // Example: UsableOnDay 5 on day 4 adds the blocker; on day 5 or later it does not.
            if(spout.UsableOnDay > timeData.Day)
            {
                spout.gameObject.AddComponent<BlockItemPickup>();
            }

            return true;
        }

        public override void UpdateDataInternal()
        {
            // GameObject here is the base class's instance member, not the Unity type.
            var spout = GameObject.GetComponent<WaterSpout>();
            base.UpdateDataInternal();

            UsableOnDay = spout.UsableOnDay;
        }
    }
}
