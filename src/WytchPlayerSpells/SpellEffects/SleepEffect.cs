/*
 * Puts the host Character to sleep for the effect's duration and removes its Alerted state. It
 * also adds a PreventAttacks flag when the character's properties give a positive wake-up
 * protection time. Ending or removing the effect wakes the character; RemoveSpell ends through
 * OnEffectEnd, so the end particles also play.
 */
using UnityEngine;
using MBEvents;

namespace Wytchwood
{
    public class SleepEffect : SpellEffect
    {
        private Character character;

        protected override void SpellAwake()
        {
            base.SpellAwake();
            character = GetComponent<Character>();

            character.SetSleep(true);
            if(character.IsAlert)
            {
                Destroy(GetComponent<Alerted>());
            }
            if (character.CharacterProperties.PreventAttacksOnWakeupTime > 0)
            {
                CharacterFlagE.AddComponentWithEvent<PreventAttacks>(character.gameObject);
            }
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override void RemoveSpell()
        {
            OnEffectEnd();
            base.RemoveSpell();
        }

        public override void OnEffectEnd()
        {
            character.SetSleep(false);
            base.OnEffectEnd();
        }
    }
}
