/*
 * Holds the map positions visited in a scene and adds itself to the scene's map information list.
 * No method here reads from or writes to a component; only the position list is serialized with
 * the base data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    // The places of a scene's map the player has seen (fog of war)
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class MapInformationData : SaveData
    {
        /// <summary>
        /// Starting empty keeps the list non-null for records loaded without it.
        /// </summary>
        [JsonProperty]
        public List<Vector3> visitedPositions = new List<Vector3>();

        public MapInformationData() { }

        public MapInformationData(string uid) : base(uid) { }

        public override void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform)
        {
            sceneData.MapInformationData.Add(this);
            base.InitDataFromObject(sceneData, gameObject, prefabPath, prefabGuid, hasTransform);
        }
    }
}
