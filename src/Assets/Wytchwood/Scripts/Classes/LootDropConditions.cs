/*
 * Limits how often a GameObject's loot drops, by game day and by elapsed time. MeetsConditions
 * checks each enabled rule against the current TimeManager day and a timer advanced every frame.
 * DropSuccess plays the pickup particle and sound, then records the drop by updating the day, the
 * per-day count and the timer, so it must run after each drop for the checks to hold.
 */
using MBEvents;
using Newtonsoft.Json;
using UnityEngine;


namespace Wytchwood
{
    /// <summary>
    /// Adds extra controls to loot drops beyond the Loot Table drop chance. Attatch to GameObject that uses Loot Tables.
    /// </summary>
    public class LootDropConditions : MonoBehaviour
    {
        [Header("Drop One Per Day")]
        public bool OneDropPerDay;

        [Header("Maximum Drop Amount")]
        public bool RestrictDropAmount;
        [Tooltip("This does not effect the amount of items dropped, only the number of item drops that occur.")]
        public int MaximumDropCountPerDay = 1;

        [Header("Drop Timer")]
        public bool DelayDrops;
        public float DropDelay = 1;

        [Header("Pickup Effects")]
        public GameObject PickupParticle;
        public string OnPickupAKEventName;

        /// <summary>
        /// The value -1 marks that no drop has been recorded yet.
        /// </summary>
        public int lastDayDropped = -1;
        public int dropCountThisDay;

        private float dropTimer;

        void Start()
        {
            // Starting the timer at DropDelay lets the first drop through without waiting.
            dropTimer = DropDelay;
        }

        private void Update()
        {
            dropTimer += Time.deltaTime;
        }

        public bool MeetsConditions()
        {
            if(OneDropPerDay)
            {
                if(TimeManager.Instance.Day == lastDayDropped)
                {
                    return false;
                }
            }

            if (RestrictDropAmount)
            {
                // The stored count only matters if the last drop was today, so a maximum of 1
                // reached yesterday still passes today.
                if (lastDayDropped == TimeManager.Instance.Day && dropCountThisDay >= MaximumDropCountPerDay)
                {
                    return false;
                }
            }

            if (DelayDrops)
            {
                if (dropTimer < DropDelay)
                {
                    return false;
                }
            }
            return true;
        }

        public void DropSuccess()
        {
            if (PickupParticle != null)
            {
                ParticleEffectManager.Instance.CreateEffect(gameObject, PickupParticle.name, null, null, false);
            }

            if (!string.IsNullOrEmpty(OnPickupAKEventName))
            {
                WytchAudio.PostEvent(OnPickupAKEventName, gameObject, false);
            }

            // Clearing the count on a new day before incrementing makes that day's first drop
            // count as 1.
            if (lastDayDropped != TimeManager.Instance.Day)
            {
                dropCountThisDay = 0;
            }
            lastDayDropped = TimeManager.Instance.Day;
            
            dropCountThisDay++;

            // The next drop must wait DropDelay seconds of accumulated frame time.
            dropTimer = 0;
        }
    }
}
