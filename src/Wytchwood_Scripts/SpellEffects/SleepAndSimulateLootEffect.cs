/*
 * Combines sleep with a loot drop. When the effect starts, the host Character falls asleep, loses
 * its Alerted state, gains a PreventAttacks flag if its wake-up protection time is positive, and
 * drops its Loot once if present. Ending or removing the effect wakes the character; RemoveSpell
 * goes through OnEffectEnd, so the end particles play.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class SleepAndSimulateLootEffect : SpellEffect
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

            var loot = GetComponent<Loot>();
            if (loot)
            {
                LootManager.Instance.Drop(character.transform.position, loot, character.gameObject, false, true);
            }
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
