using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/DropConditions/DropIfEating")]
    public class DropIfEating : DropCondition
    {
        /// <summary>
        /// Check that the <see cref="Character"/> is eating
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="lootTable"></param>
        /// <param name="lootTableEntry"></param>
        /// <param name="isInteraction"></param>
        /// <returns>Inverse = False, If <see cref="Character"/> is eating</returns>
        /// <returns>Inverse = True, If <see cref="Character"/> is not eating</returns>
        public override bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction)
        {
            Character character = subject.GetComponent<Character>();

            if (character == null)
            {
                return false;
            }

            if (!Inverse)
            {
                return character.IsEating;
            }
            else
            {
                return !character.IsEating;
            }
        }
    }
}
