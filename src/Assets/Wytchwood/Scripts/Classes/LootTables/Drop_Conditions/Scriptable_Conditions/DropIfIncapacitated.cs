/*
 * Passes when the first component on the subject that implements IIncapacitatable reports it
 * incapacitated, or the opposite when Inverse is set. A subject without such a component fails
 * either way.
 */
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/DropConditions/DropIfIncapacitated")]
    public class DropIfIncapacitated : DropCondition
    {
        public override bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction)
        {
            IIncapacitatable incapacitatableComponent = subject.GetComponent<IIncapacitatable>();

            if(incapacitatableComponent == null)
            {
                return false;
            }

            if(!Inverse)
            {
                return incapacitatableComponent.IsIncapacitated;
            }
            else
            {
                return !incapacitatableComponent.IsIncapacitated;
            }
        }
    }
}
