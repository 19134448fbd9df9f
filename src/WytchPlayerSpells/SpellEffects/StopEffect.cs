/*
 * Freezes the host Character by zeroing its movement multiplier and setting isStopped. On end or
 * removal it sets the multiplier back to a fixed 1 and clears isStopped; that 1 replaces any
 * multiplier another effect set in the meantime.
 */
using UnityEngine;
using MBEvents;

namespace Wytchwood
{
    public class StopEffect : SpellEffect
    {
        private Character character;
        private float originalWalkSpeed;
        private float originalRunSpeed;

        protected override void SpellAwake()
        {
            base.SpellAwake();
            character = GetComponent<Character>();

            character.movementMultiplier = 0f;
            character.isStopped = true;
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
            character.isStopped = false;
            
            base.OnEffectEnd();
        }
    }

}
