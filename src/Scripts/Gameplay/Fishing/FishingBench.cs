/*
 * Keeps one fishing bench marked active in the scene at a time.
 */
using UnityEngine;

public class FishingBench : MonoBehaviour
{
    [HideInInspector]
    public bool activeBench = false;
    public WaterBody bodyOfWater;
    public void SetSpot()
    {
        // FindObjectsOfType returns only active objects, so a bench on an inactive GameObject
        // keeps its flag.
        var benches = GameObject.FindObjectsOfType(typeof(FishingBench));
        
        foreach(FishingBench bench in benches)
        {
            bench.activeBench = false;
        }
        // Set after clearing every bench, including this one.
        activeBench = true;
    }
}
