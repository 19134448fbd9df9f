/*
 * Slows the host Character by setting its movement multiplier to severity. It then eases the
 * multiplier back toward 1 over the duration along the effectOverDuration curve, and restores 1 on
 * end or removal.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class SlowEffect : SpellEffect
    {
        private Character character;

        protected override void SpellAwake()
        {
            base.SpellAwake();

            character = GetComponent<Character>();
            character.movementMultiplier = currentSpellEffectProperties.severity;
        }

        protected override void Update()
        {
            base.Update();

            // Mathf.Lerp clamps its factor to the range 0 to 1: a severity of 0.4 with a curve
            // value of 0.5 gives 0.7. Progress is measured against the properties' duration, not a
            // SetCustom one.
            character.movementMultiplier = Mathf.Lerp(currentSpellEffectProperties.severity, 1, currentSpellEffectProperties.effectOverDuration.Evaluate(elapsed/currentSpellEffectProperties.duration));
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
            character.movementMultiplier = 1f;
            base.OnEffectEnd();
        }
    }
}
