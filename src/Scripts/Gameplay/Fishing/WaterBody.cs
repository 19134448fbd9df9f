using System.Collections;
using UnityEngine;
using Wytchwood;

// A body of water: holds the bait set on it and runs a net cast through its fish (the fish are its children).
public class WaterBody : MonoBehaviour
{
    public GameObject currentBait;
    public bool playerFishing;

    // A net dragged through the water at netSpeed (casts per second): when it is drawn, the nearest fish lands at the player's feet.
    public void StartFishing(float netSpeed)
    {
        playerFishing = true;
        StartCoroutine(DrawNet(netSpeed > 0f ? 1f / netSpeed : 0f));
    }

    private IEnumerator DrawNet(float duration)
    {
        yield return new WaitForSeconds(duration);
        Vector3 playerPos = Player.Instance.transform.position;
        FishCharacter nearest = null;
        foreach (FishCharacter fish in GetComponentsInChildren<FishCharacter>())
        {
            if (nearest == null || Vector3.Distance(fish.transform.position, playerPos) < Vector3.Distance(nearest.transform.position, playerPos))
            {
                nearest = fish;
            }
        }
        if (nearest != null)
        {
            nearest.transform.SetParent(null);
            nearest.transform.position = playerPos;
        }
        playerFishing = false;
    }
}
