/*
 * Asset of speed ranges, force, height and gravity multipliers for two loot motions, explode and
 * pop; Header and Space only group the fields in the inspector.
 */
using UnityEngine;

namespace Wytchwood
{
    public class LootSettings : ScriptableObject
    {
        [Header("Explode")]

        public float MinItemExplodeSpeed = 10;
        public float MaxItemExplodeSpeed = 30;

        [Space]

        public float ExplodeForce = 2;
        public float ExplodeHeight = 2.5f;
        public float ExplodeGravityMultiplier = 2.5f;

        [Header("Pop")]

        public float MinItemPopSpeed = 20;
        public float MaxItemPopSpeed = 30;

        [Space]

        public float PopForce = 1.5f;
        public float PopHeight = 2.5f;
        public float PopGravityMultiplier = 0.5f;
    }
}
