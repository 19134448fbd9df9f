/*
 * Holds a spawn radius, a prefab reference and a prefab path as settings; its task setup only
 * defers to the base behavior.
 */
using UnityEngine;
using BehaviorFramework;
using Newtonsoft.Json;

namespace Wytchwood.Behaviors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SpawnItemBehavior : Behavior
    {
        [JsonProperty]
        public float SpawnRadius;

        /// <summary>
        /// Not marked JsonProperty, so under opt-in serialization only PrefabPath is saved.
        /// </summary>
        public GameObject ItemPrefab;

        [JsonProperty] public string PrefabPath;

        protected override void SetupTasks()
        {
            base.SetupTasks();
        }
    }
}
