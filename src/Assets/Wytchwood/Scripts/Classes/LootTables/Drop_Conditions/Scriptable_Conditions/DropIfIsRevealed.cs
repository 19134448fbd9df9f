/*
 * Passes when the subject's InvisibleCharacter reports it revealed, or the opposite when Inverse
 * is set.
 */
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/DropConditions/DropIfIsRevealed")]
    public class DropIfIsRevealed : DropCondition
    {
        /// <summary>
        /// Check that the character is not fully concealed.
        /// </summary>
        /// <param name="subject"></param>
        public override bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction)
        {
            InvisibleCharacter character = subject.GetComponent<InvisibleCharacter>();

            // A subject without an InvisibleCharacter fails even when Inverse is set.
            if (character == null)
            {
                return false;
            }

            if (!Inverse)
            {
                return character.IsRevealed;
            }
            else
            {
                return !character.IsRevealed;
            }
        }
    }
}
