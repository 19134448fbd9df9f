/*
 * Marks the host Character to die when the effect starts and again when its timer ends. If the
 * host has no Character, the whole game object is destroyed instead, which also removes this
 * component and raises the removed event.
 */
using UnityEngine;
using MBEvents;

namespace Wytchwood
{
    public class FatalEdibleEffect : SpellEffect
    {
        private Character character;

        protected override void SpellAwake()
        {
            base.SpellAwake();
            character = GetComponent<Character>();
            if (character == null)
            {
                Debug.Log("Fatal Edible Destroy");
                Destroy(gameObject);
                return;
            }

            character.SetToDie();
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEffectEnd()
        {
            if (character == null)
            {
                Debug.Log("Fatal Edible Destroy");
                Destroy(gameObject);
                return;
            }

            character.SetToDie();
            base.OnEffectEnd();
        }
    }
}
