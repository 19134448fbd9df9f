/*
 * Turns a water spout into a pickup that can be used once per game day. Its drip particles show
 * whether it is usable: emission is set to zero until the current day reaches UsableOnDay, and the
 * first rate is restored after that. Start waits for the engine to be ready, then listens for item
 * pickups; picking up this object moves UsableOnDay to tomorrow and adds a BlockItemPickup
 * component. Update checks the day every frame after the engine is ready.
 */
using System.Collections;
using UnityEngine;

namespace Wytchwood
{
    public class WaterSpout : MonoBehaviour
    {
        /// <summary>
        /// The first day on which the spout can be used again; it is hidden in the inspector
        /// because pickups set it at runtime.
        /// </summary>
        [HideInInspector]
        public int UsableOnDay;

        public ParticleSystem DripParticleSystem;

        ParticleSystem.EmissionModule emission;
        /// <summary>
        /// rateOverTime is a struct copy, so changes to it only take effect once it is assigned
        /// back to emission.rateOverTime.
        /// </summary>
        ParticleSystem.MinMaxCurve rateOverTime;
        float startConstantMax;

        private void OnEnable()
        {
            emission = DripParticleSystem.emission;
            rateOverTime = DripParticleSystem.emission.rateOverTime;
            // The rate in effect when the object is enabled is the one restored when the spout
            // becomes usable again.
            startConstantMax = DripParticleSystem.emission.rateOverTime.constantMax;
        }

        IEnumerator Start()
        {
            // Checks every 0.01 s until the engine is ready, so the listener and the first
            // emission update wait for the engine and TimeManager.
            while (!MBEvents.MonoBehaviourSingleton<Engine>.Instance.IsReady)
            {
                yield return new WaitForSeconds(0.01f);
            }

            MBEvents.MonoBehaviourSingleton<Engine>.Instance.Event_ItemPickedUp.AddListener(WorldEvent_ItemPickedUp);
            UpdateEmission();
        }

        private void Update()
        {
            if (!MBEvents.MonoBehaviourSingleton<Engine>.Instance.IsReady)
            {
                return;
            }

            UpdateEmission();
        }

        private void UpdateEmission()
        {
            if (UsableOnDay <= TimeManager.Instance.Day)
            {
                // Writes only when the state changes, so an unchanged spout does not reassign the
                // emission every frame.
                if (rateOverTime.constantMax == 0f)
                {
                    rateOverTime.constantMax = startConstantMax;
                    emission.rateOverTime = rateOverTime;
                }
            }
            else if (rateOverTime.constantMax != 0f)
            {
                rateOverTime.constantMax = 0f;
                emission.rateOverTime = rateOverTime;
            }
        }

        void WorldEvent_ItemPickedUp(InventoryItem item)
        {
            if (item == null)
            {
                return;
            }

            if (item.gameObject == gameObject)
            {
                // Picking it up on day 3 sets UsableOnDay to 4, and the dripping stops until day
                // 4.
                UsableOnDay = TimeManager.Instance.Day + 1;

                gameObject.AddComponent<BlockItemPickup>();
            }
        }
    }
}
