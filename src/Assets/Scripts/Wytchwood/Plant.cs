using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public enum PlantStages
    {
        Mound,
        Sprout,
        Grown
    }

    // A plant in a garden node: how it grows (days, water, conditions read by GardenNode) and its picking when grown.
    public class Plant : MonoBehaviour
    {
        public PlantStages PlantStage;
        public bool NeedsWaterToGrow = true;
        public int DaysToGrow = 1;
        public List<GrowthConditions> growthConditions = new List<GrowthConditions>();
        public List<DeathConditions> deathConditions = new List<DeathConditions>();
        public List<ChangeConditions> changeConditions = new List<ChangeConditions>();

        private GardenNode node;

        public void Initialize(GardenNode gardenNode)
        {
            node = gardenNode;
            node.Plant = this;
        }

        // Picked when grown: it leaves its node, and the node is free once its last plant is gone.
        public void Pick()
        {
            if (node == null)
            {
                return;
            }
            node.Plants.Remove(this);
            if (node.Plant == this)
            {
                node.Plant = node.Plants.Count > 0 ? node.Plants[0] : null;
            }
            if (node.Plants.Count == 0 && node.IsPlanted)
            {
                node.Reset(false);
            }
            node = null;
        }
    }
}
