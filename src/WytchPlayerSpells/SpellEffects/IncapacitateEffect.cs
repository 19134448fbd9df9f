/*
 * Incapacitates the host Character for the effect's duration, first removing its Alerted component
 * if it is alert. A host without an IIncapacitatable component ends the effect at once through
 * RemoveSpell, which here runs OnEffectEnd first so the end particles still play. A Character on
 * the same object is required.
 */
using UnityEngine;
using MBEvents;

namespace Wytchwood
{
    public class IncapacitateEffect : SpellEffect
    {
        private Character character;

        protected override void SpellAwake()
        {
            base.SpellAwake();
            character = GetComponent<Character>();

            if(character.IsAlert)
            {
                Destroy(GetComponent<Alerted>());
            }

            IIncapacitatable incapacitatable = character.GetComponent<IIncapacitatable>();
            if (incapacitatable == null)
            {
                Debug.Log(character.name + " does not support being incapacitated. Ending effect");
                RemoveSpell();
                return;
            }

            incapacitatable.SetIncapacitated(true);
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
            
            base.OnEffectEnd();
        }
    }
}
