/*
 * Holds one scene's saved state and reads that scene's settings. SceneData is a JSON save record
 * with the scene's display name, time-freeze and indoor flags, plus one list per kind of saved
 * object. It copies those flags from the SceneProperties component on the scene's root object. At
 * run time SceneProperties localizes the scene name and picks the fish to catch from the player's
 * fishable area and the bait set on the matching fishing spot.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using MBEvents;
using UnityJsonConverters;
using DG.Tweening;
using SubjectNerd.Utilities;

namespace Wytchwood {
    /// <summary>
    /// Only members marked JsonProperty are written to or read from the save, so a new field
    /// without the attribute is silently left out of saves.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SceneData : SaveData {

        //Properties
        [JsonProperty]
        public string DisplayName;

        [JsonProperty]
        public bool FreezeTime; // whether time should be frozen to this sceneData
        [JsonProperty]
        public bool IsInside;

        [JsonProperty]
        public List<ItemContainerData> ItemContainerData;
        [JsonProperty]
        public List<GroundItemData> GroundItemData;
        [JsonProperty]
        public List<ItemGeneratorAreaData> ItemGeneratorAreaData;
        [JsonProperty]
        public List<MapInformationData> MapInformationData;
        [JsonProperty]
        public List<WaterSpoutData> WaterSpoutData;
        [JsonProperty]
        public List<GardenNodeData> GardenNodeData;
        [JsonProperty]
        public List<LootConditionsData> LootConditionsData;
        [JsonProperty]
        public List<CharacterPositionData> CharacterPositionData;
        [JsonProperty]
        public List<MountainGoatData> MountainGoatData;

        /// <summary>
        /// Used when a record is rebuilt by deserialization; the lists stay null here unless the
        /// JSON supplies them.
        /// </summary>
        public SceneData() { }

        /// <summary>
        /// Every list is created empty before CollectAllData runs, so a new record never reaches
        /// that call with null lists.
        /// </summary>
        public SceneData(string uid) {
            this.uid = uid;
            ItemContainerData = new List<ItemContainerData>();
            GroundItemData = new List<GroundItemData>();
            ItemGeneratorAreaData = new List<ItemGeneratorAreaData>();
            MapInformationData = new List<MapInformationData>();
            WaterSpoutData = new List<WaterSpoutData>();
            GardenNodeData = new List<GardenNodeData>();
            LootConditionsData = new List<LootConditionsData>();
            CharacterPositionData = new List<CharacterPositionData>();
            MountainGoatData = new List<MountainGoatData>();
            CollectAllData();
        }

        /// <summary>
        /// Copies the three scene settings from the object's SceneProperties component, then passes
        /// the rest of the setup to the base save record.
        /// </summary>
        public override void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform) {
            SceneProperties property = gameObject.GetComponent<SceneProperties>();
            this.DisplayName = property.DisplayName;
            this.FreezeTime = property.FreezeTime;
            this.IsInside = property.IsInside;

            base.InitDataFromObject(sceneData, gameObject, prefabPath, prefabGuid, hasTransform);
        }
    }

    // Placed in the scene root object in a level and gives settings for the current level.
    public class SceneProperties : MonoBehaviour {
        //Properties
        public string DisplayName;
        [TextArea]
        public string Description;
        public bool FreezeTime; // whether time should be frozen to this sceneData
        public bool IsInside;


        [Reorderable]
        public List<FishingSpot> bodyOfWater;
        [HideInInspector]
        public List<FishLoot> Fish = new List<FishLoot>();
        /// <summary>
        /// Looks up DisplayName in the Location translation category and returns the untranslated
        /// name when no entry exists.
        /// </summary>
        public string GetDisplayNameLocalized()
        {
            string loc;
            if (WytchLocalize.TryGetTranslate(DisplayName, "Location", out loc))
            {
                return loc;
            }
            return DisplayName;
        }
        /// <summary>
        /// Returns null when no table entry matches the current bait. The area search stops at the
        /// first fishable area, but the spot search breaks only its inner loop, so the last
        /// matching spot in bodyOfWater is used.
        /// </summary>
        public GameObject GetFishFromTable()
        {
            GameObject fish = null;
            InArea[] curAreas = Player.Instance.GetComponents<InArea>();
            Area curArea = new Area();
            FishingSpot curSpot = new FishingSpot();
            foreach (InArea area in curAreas)
            {
                if (area.Area.Tags.Contains("fishable"))
                {
                    curArea = area.Area;
                    break;
                }
            }
            // Reads the spots through Engine's current scene properties, not this instance's own
            // list.
            foreach (FishingSpot spot in Engine.Instance.CurrentSceneProperties.bodyOfWater)
            {
                foreach (Area area2 in spot.fishingAreasConnectedToWater)
                {
                    if (area2 == curArea)
                    {
                        curSpot = spot;
                        break;
                    }
                }
            }
            // There is no break here, so when several entries share the current bait the last one
            // wins.
            foreach (FishingCells fishie in curSpot.table.fishes)
            {
                if (fishie.BaitObject == curSpot.currentBait)
                {
                    fish = fishie.FishObject;
                }
            }
            return fish;
        }
    }
}
