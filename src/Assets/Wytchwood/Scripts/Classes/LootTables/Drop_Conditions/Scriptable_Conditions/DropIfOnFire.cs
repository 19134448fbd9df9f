/*
 * Passes when the subject's IFlammable component is on fire or, with Inverse set, when it is not;
 * objects without IFlammable fail either way.
 */
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/DropConditions/DropIfOnFire")]
    public class DropIfOnFire : DropCondition
    {
        public override bool MeetsCondition(GameObject subject, LootTable lootTable, LootTableEntry lootTableEntry, bool isInteraction)
        {
            IFlammable target = subject.GetComponent<IFlammable>();

            if (target == null)
            {
                return false;
            }

            if(!Inverse)
            {
                return target.IsOnFire;
            }
            else
            {
                return !target.IsOnFire;
            }
        }
    }
}
