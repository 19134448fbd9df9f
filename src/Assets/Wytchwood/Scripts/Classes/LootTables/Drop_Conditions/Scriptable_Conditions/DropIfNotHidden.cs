/*
 * Passes when the subject has a Character that is not hidden. No Character means failure, and
 * Inverse is not consulted.
 */
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/DropConditions/DropIfNotHidden")]
    public class DropIfNotHidden : DropCondition
    {
        public override bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction)
        {
            Character character = subject.GetComponent<Character>();

            if (character == null)
            {
                return false;
            }

            return !character.IsHidden;
        }
    }
}
