/*
 * Passes exactly when the caller marks the check as an interaction; the subject and Inverse are
 * ignored.
 */
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/DropConditions/DropIfInteraction")]
    public class DropIfInteraction : DropCondition
    {
        public override bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction)
        {
            return isInteraction;
        }
    }
}
