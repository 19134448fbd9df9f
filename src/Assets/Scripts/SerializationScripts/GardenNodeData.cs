/*
 * Mirrors a GardenNode's planting state into JSON-saved fields and back. When first saved it
 * copies the node's state, adds itself to the scene's garden list and then runs the base setup.
 * UpdateDataInternal refreshes that copy. On load, InitObjectFromData writes the fields back to
 * the node only after the base restore succeeds, then respawns the plant by name.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    /// <summary>
    /// Opt-in: only members marked JsonProperty are written.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class GardenNodeData : SaveData
    {
        [JsonProperty] public bool IsPlanted;
        [JsonProperty] public bool IsWatered;
        [JsonProperty] public string PlantName;
        [JsonProperty] public string PlantStarterName;
        [JsonProperty] public PlantStages NodePlantStage;
        [JsonProperty] public int DayPlanted;
        [JsonProperty] public int TargetGrowthDay;
        [JsonProperty] public int LastDayWatered;
        [JsonProperty] public string CurrentWater;
        [JsonProperty] public MoonPhase PlantedMoonPhase;

        public GardenNodeData() { }

        public GardenNodeData(string uid) : base(uid) { }

        public override void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform)
        {
            UpdateFrom(gameObject.GetComponent<GardenNode>());
            sceneData.GardenNodeData.Add(this);
            base.InitDataFromObject(sceneData, gameObject, prefabPath, prefabGuid, hasTransform);
        }

        public override bool InitObjectFromData(GameObject gameObject)
        {
            // If the base restore fails, the node is left untouched.
            if (!base.InitObjectFromData(gameObject))
            {
                return false;
            }

            GardenNode node = gameObject.GetComponent<GardenNode>();
            node.IsWatered = IsWatered;
            node.NodePlantStage = NodePlantStage;
            node.dayPlanted = DayPlanted;
            node.TargetGrowthDay = TargetGrowthDay;
            node.lastDayWatered = LastDayWatered;
            node.currentWater = CurrentWater;
            node.plantedMoonPhase = PlantedMoonPhase;
            node.IsPlanted = IsPlanted;
            // A planted node saved without a plant name gets its flags back but no spawned plant.
            if (IsPlanted && PlantName != null)
            {
                node.SpawnPlantFromName(PlantName, PlantStarterName, false, NodePlantStage);
            }
            return true;
        }

        public override void UpdateDataInternal()
        {
            base.UpdateDataInternal();
            UpdateFrom(GameObject.GetComponent<GardenNode>());
        }

        void UpdateFrom(GardenNode node)
        {
            IsPlanted = node.IsPlanted;
            IsWatered = node.IsWatered;
            // Names rather than object references are saved, and the restore looks the plant up
            // again by name.
            PlantName = node.PlantToGrow != null ? node.PlantToGrow.name : null;
            PlantStarterName = node.PlantStarter != null ? node.PlantStarter.name : null;
            // When plants exist, the first plant's stage is saved rather than the node's own
            // stage.
            NodePlantStage = node.Plants.Count > 0 ? node.Plants[0].PlantStage : node.NodePlantStage;
            DayPlanted = node.dayPlanted;
            TargetGrowthDay = node.TargetGrowthDay;
            LastDayWatered = node.lastDayWatered;
            CurrentWater = node.currentWater;
            PlantedMoonPhase = node.plantedMoonPhase;
        }
    }
}
