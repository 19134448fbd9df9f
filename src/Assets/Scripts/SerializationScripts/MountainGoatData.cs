/*
 * Saves and restores whether a mountain goat is stuck. The flag is read from the MountainGoat
 * component on registration and on update. Once the base restore succeeds, the flag is handed back
 * to the component.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class MountainGoatData : SaveData
    {
        [JsonProperty]
        public bool IsStuck;

        public MountainGoatData() { }

        public MountainGoatData(string uid) : base(uid) { }

        public override void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform)
        {
            IsStuck = gameObject.GetComponent<MountainGoat>().isStuck;
            sceneData.MountainGoatData.Add(this);
            base.InitDataFromObject(sceneData, gameObject, prefabPath, prefabGuid, hasTransform);
        }

        public override bool InitObjectFromData(GameObject gameObject)
        {
            if (!base.InitObjectFromData(gameObject))
            {
                return false;
            }

            // The flag is passed through StuckInGeyser for both true and false, instead of being
            // written to isStuck directly.
            gameObject.GetComponent<MountainGoat>().StuckInGeyser(IsStuck);
            return true;
        }

        public override void UpdateDataInternal()
        {
            base.UpdateDataInternal();
            IsStuck = GameObject.GetComponent<MountainGoat>().isStuck;
        }
    }
}
