/*
 * Finds the first "fishable" area the player is standing in. It then looks for the body of water
 * linked to that area and loads the named bait prefab onto it.
 */
using UnityEngine;

using Wytchwood;

// script on player to find available fishing spot and add bait to it

public class FishingSpotFinder : MonoBehaviour
{
    public void FindSpot(string baitName)
    {
        InArea[] areas = Player.Instance.GetComponents<InArea>();
        // Used as-is when the player has no InArea tagged fishable.
        Area fishingArea = new Area();

        // When no water is linked to the area, the bait is assigned to this new, unattached spot.
        FishingSpot fishingSpot = new FishingSpot();

        foreach (var area in areas)
        {
            if(area.Area.Tags.Contains("fishable"))
            {
                fishingArea = area.Area;
                break;
            }
        }

        foreach (var water in Engine.Instance.CurrentSceneProperties.bodyOfWater)
        {
            foreach (var fishArea in water.fishingAreasConnectedToWater)
            {
                if (fishArea == fishingArea)
                {
                    fishingSpot = water;
                    // Exits only the inner loop; later water bodies are still checked, so the last
                    // match found wins.
                    break;
                }
            }
        }

        // Resources.Load returns null when no prefab exists under that name.
        fishingSpot.currentBait = Resources.Load<GameObject>("Entities/items/Placeholder_Fishing/Items/" + baitName);

        print("Used " + baitName + " on water");
    }


}
