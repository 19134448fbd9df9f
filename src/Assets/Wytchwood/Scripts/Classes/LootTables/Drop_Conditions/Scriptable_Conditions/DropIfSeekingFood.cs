using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/DropConditions/DropIfSeekingFood")]
    public class DropIfSeekingFood : DropCondition
    {

        /// <summary>
        /// Check that the <see cref="Character"/> is on the seeking food state
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="lootTable"></param>
        /// <param name="lootTableEntry"></param>
        /// <param name="isInteraction"></param>
        /// <returns>Inverse = False, If <see cref="Character"/> is seeking food</returns>
        /// <returns>Inverse = True, If <see cref="Character"/> is not seeking food</returns>
        public override bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction)
        {
            Character character = subject.GetComponent<Character>();

            if (character == null)
            {
                return false;
            }

            if (!Inverse)
            {
                return character.IsSeekingFood;
            }
            else
            {
                return !character.IsSeekingFood;
            }
        }
    }
}
