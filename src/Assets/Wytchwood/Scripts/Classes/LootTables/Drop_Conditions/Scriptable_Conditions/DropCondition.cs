/*
 * Base loot drop condition asset whose default MeetsCondition always passes; each subclass reads
 * Inverse itself, if at all.
 */
using UnityEngine;

namespace Wytchwood
{
    public class DropCondition : ScriptableObject
    {
        public bool Inverse;

        public virtual bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction = false)
        {
            return true;
        }
    }
}
