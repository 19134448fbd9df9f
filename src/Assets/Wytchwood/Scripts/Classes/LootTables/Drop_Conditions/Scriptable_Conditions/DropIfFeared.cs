/*
 * Passes when the subject's Character is feared or, with Inverse set, when it is not; a subject
 * with no Character fails either way.
 */
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/DropConditions/DropIfFeared")]
    public class DropIfFeared : DropCondition
    {
        public override bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction)
        {
            Character character = subject.GetComponent<Character>();

            if (character == null)
            {
                return false;
            }

            if (!Inverse)
            {
                return character.IsFeared;
            }
            else
            {
                return !character.IsFeared;
            }
        }
    }
}
