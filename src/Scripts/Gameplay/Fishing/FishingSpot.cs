using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    // A scene's fishing water: the fishable areas it feeds, the bait on it and the fish each bait brings.
    [Serializable]
    public class FishingSpot
    {
        public List<Area> fishingAreasConnectedToWater = new List<Area>();
        public GameObject currentBait;
        public FishingLootTable table;
    }
}
