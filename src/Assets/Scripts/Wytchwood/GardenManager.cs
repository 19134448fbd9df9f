/*
 * Scene-wide garden helper reached through Instance, which the first instance to wake claims.
 * WaterGardenNode plays the watering effect on a node, found by the prefab's name, and does
 * nothing when no effect is assigned.
 */
using UnityEngine;

namespace Wytchwood
{
    public class GardenManager : MonoBehaviour
    {
        public GameObject WateringParticleEffect;

        public GameObject SoilMound;
        public static GardenManager Instance { get; private set; }

        private void Awake()
        {
            if(Instance == null) {
                Instance = this;
            }
        }

        public void WaterGardenNode(GardenNode node)
        {
            if (WateringParticleEffect != null)
                ParticleEffectManager.Instance.CreateEffect(node.gameObject, WateringParticleEffect.name);
        }
    }
}
