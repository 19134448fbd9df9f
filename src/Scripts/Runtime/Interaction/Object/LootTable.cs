/*
 * Asset listing loot entries, each with a prefab, a spawn count from 1 to 100, a chance from 0 to
 * 1 and drop conditions.
 */
using System.Collections.Generic;
using UnityEngine;
using Wytchwood.Extensions;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/LootTable")]
    public class LootTable : ScriptableObject
    {
        public List<LootTableEntry> Entries;
    }

    [System.Serializable]
    public class LootTableEntry
    {
        public GameObject Item;
        [Range(1, 100)]
        public int NumToSpawn = 1;
        [Range(0f, 1f)]
        public float Chance = 1f;

        public List<DropCondition> Conditions;
    }
}
