/*
 * Makes the host Character feared and doubles its movement multiplier until the effect ends. An
 * NPC host needs a FleeBehavior in its UtilityTreeController, or the effect ends at once. The
 * player has its current animation interrupted and runs from the spell's source. Ending or
 * removing the effect restores a multiplier of 1 and clears the runaway source and the fear flag.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood
{
    public class FleeEffect : SpellEffect
    {
        private Character character;

        protected override void SpellAwake()
        {
            base.SpellAwake();

            character = GetComponent<Character>();
            character.IsFeared = true;
            character.movementMultiplier = 2f;

            if (!GetComponent<Player>())
            {
                if (GetComponent<UtilityTreeController>().GetBehavior("FleeBehavior") == null)
                {
                    OnEffectEnd();
                    return;
                }
            }

            else if (GetComponent<Player>())
            {
                character.InterruptAnimation();
                character.SetRunawaySource(spellSource.transform);
            }
        }

        public override void RemoveSpell()
        {
            OnEffectEnd();
            base.RemoveSpell();
        }

        public override void OnEffectEnd()
        {
            character.movementMultiplier = 1f;
            character.SetRunawaySource(null);
            character.IsFeared = false;
            base.OnEffectEnd();
        }
    }
}
