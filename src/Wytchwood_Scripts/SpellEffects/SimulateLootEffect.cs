/*
 * When the effect starts, drops the host's Loot once at its Character's position, if a Loot
 * component exists. Otherwise it runs the base timed lifecycle, with Update and Reset passing
 * straight through.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class SimulateLootEffect : SpellEffect
    {
        private Character character;

        protected override void SpellAwake()
        {
            base.SpellAwake();
            character = GetComponent<Character>();

            var loot = GetComponent<Loot>();
            if (loot)
            {
                LootManager.Instance.Drop(character.transform.position, loot, character.gameObject, false, true);
            }
        }

        protected override void Update()
        {
            base.Update();
        }

        public override void Reset()
        {
            base.Reset();
        }
    }
}
