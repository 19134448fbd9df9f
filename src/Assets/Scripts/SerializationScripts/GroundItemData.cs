using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    // An item lying in the scene: its place is kept by the base data, its removal by SaveDataTag
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class GroundItemData : SaveData
    {
        public GroundItemData() { }

        public GroundItemData(string uid) : base(uid) { }

        public override void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform)
        {
            sceneData.GroundItemData.Add(this);
            base.InitDataFromObject(sceneData, gameObject, prefabPath, prefabGuid, hasTransform);
        }
    }
}
