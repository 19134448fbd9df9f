using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AI;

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

        // Puts the character back at its saved place before the base reads its transform
        public override bool InitObjectFromData(GameObject gameObject)
        {
            if (Transform != null)
            {
                gameObject.transform.localPosition = Transform.LocalPosition;
                NavMeshAgent agent = gameObject.GetComponent<NavMeshAgent>();
                if (agent != null)
                {
                    agent.Warp(gameObject.transform.position);
                }
            }
            return base.InitObjectFromData(gameObject);
        }
    }
}
