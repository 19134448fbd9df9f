using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/DropConditions/DropIfSleeping")]
    public class DropIfSleeping : DropCondition
    {
        /// <summary>
        /// Check that the <see cref="Character"/> is sleeping
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="lootTable"></param>
        /// <param name="lootTableEntry"></param>
        /// <param name="isInteraction"></param>
        /// <returns>Inverse = False, If <see cref="Character"/> is sleeping</returns>
        /// <returns>Inverse = True, If <see cref="Character"/> is not sleeping</returns>
        public override bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction)
        {
            Character character = subject.GetComponent<Character>();

            if (character == null)
            {
                return false;
            }

            if (!Inverse)
            {
                return character.IsSleeping;
            }
            else
            {
                return !character.IsSleeping;
            }
        }
    }
}
