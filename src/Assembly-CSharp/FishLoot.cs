/*
 * Serializable inspector data pairing a fish object with its chance of being caught. The constants
 * give the intended chance range, 0.001 to 1, but nothing here clamps LootChance.
 */
using System;
using UnityEngine;

namespace Wytchwood
{
    [Serializable]
    public class FishLoot
    {
        public const float MaxLootChance = 1f;
        public const float MinLootChance = 0.001f;

        public GameObject FishObject;
        [Tooltip("1.0f is 100% chance")]
        public float LootChance;
    }
}
