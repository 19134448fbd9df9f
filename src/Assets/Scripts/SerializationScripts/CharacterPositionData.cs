using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    // A creature whose place is kept by the base data
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CharacterPositionData : SaveData
    {
        public CharacterPositionData() { }

        public CharacterPositionData(string uid) : base(uid) { }

        public override void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform)
        {
            sceneData.CharacterPositionData.Add(this);
            base.InitDataFromObject(sceneData, gameObject, prefabPath, prefabGuid, hasTransform);
        }
    }
}
