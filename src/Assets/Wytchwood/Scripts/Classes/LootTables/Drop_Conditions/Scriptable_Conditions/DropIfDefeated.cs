/*
 * Passes only when the subject has a Character that is defeated. A subject without a Character
 * fails, and Inverse is not consulted.
 */
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/DropConditions/DropIfDefeated")]
    public class DropIfDefeated : DropCondition
    {
        public override bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction)
        {
            Character character = subject.GetComponent<Character>();

            if (character == null)
            {
                return false;
            }

            return character.IsDefeated;
        }
    }
}
