/*
 * Counts down after SetActivated and then destroys its GameObject. Just before that, it picks up
 * any InventoryItem on the same object, spawns an optional particle effect and posts an audio
 * event.
 */
using UnityEngine;
using Wytchwood;

public class DestroyPlacedSpell : MonoBehaviour
{
    private bool activated = false;
    public float durationBeforeDestroy;
    float currentDuration = 0;

    public GameObject DestroyParticle;
    public string OnDestroyAKEventName;

    public void SetActivated()
    {
        activated = true;
    }

    void Update()
    {
        // The timer does not advance until SetActivated has been called.
        if (!activated) return;

        currentDuration += Time.deltaTime;

        // Strict comparison, so a duration of 0 still waits for one frame with a positive delta.
        if (currentDuration > durationBeforeDestroy)
        {
            //if an inventory item, pick it up before this one is destroyed.
            InventoryItem inventoryItem = GetComponent<InventoryItem>();

            if(inventoryItem)
                inventoryItem.PickUp(this.gameObject);


            DestoyEffect();
            // Destroy takes effect after the current frame's updates, so the pickup and effect
            // above still see the object.
            Destroy(this.gameObject);
        }
    }

    void DestoyEffect()
    {
        if(DestroyParticle != null)
        {
            ParticleEffectManager.Instance.CreateEffect(gameObject, DestroyParticle.name);
        }
        
        // Falls back to the pickup sound when no event name is set.
        if(string.IsNullOrEmpty(OnDestroyAKEventName))
        {
            WytchAudio.PostEvent("Play_Pickup", gameObject);
        }
        else
        {
            WytchAudio.PostEvent(OnDestroyAKEventName, gameObject);
        }
    }


}
