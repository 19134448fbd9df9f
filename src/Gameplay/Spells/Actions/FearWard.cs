/*
 * Maintains a fear aura that, once activated, keeps frightening every Character inside its trigger
 * volume other than the caster. Execute records the caster and switches the ward on, and it does
 * not call the base Execute. The trigger enter and exit hooks then add and remove characters from
 * a shared list, but only while the ward is active and not dropped. Each frame, Update gives every
 * listed character a Feared component and resets its timer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood {
    public class FearWard : SpellAction {
        public GameObject Caster;
        public bool IsActive = false;
        public float FearDuration = 5.0f;

        /// <summary>
        /// Characters currently inside the trigger. A character with several colliders gets one
        /// entry per collider, and each exit removes one entry, so the counts stay balanced.
        /// </summary>
        private List<Character> affected = new List<Character>();
        
        /// <summary>
        /// Unity sends no enter event for colliders that are already inside when the ward
        /// activates, so those characters are only tracked after they leave and re-enter.
        /// </summary>
        public override bool Execute(GameObject effector = null) {
            Caster = effector; 
            IsActive = true;

            return true;
        }

        public override void OnAreaEffectEnter(Collider collider) {
            if (!OnAreaEffectValidation()) return;

            if (!IsActive) return;

            if (collider.gameObject == Caster) return;

            Character character = collider.gameObject.GetComponent<Character>();
            if (character != null)
            {
                affected.Add(character);
            }
        }

        public override void OnAreaEffectExit(Collider collider) {
            if (!OnAreaEffectValidation()) return;

            if (!IsActive) return;

            if (collider.gameObject == Caster) return;

            Character character = collider.gameObject.GetComponent<Character>();
            if (character != null)
            {
                affected.Remove(character);
            }
        }

        /// <summary>
        /// The timer is reset every frame, so the fear lasts FearDuration seconds after a character
        /// leaves. With the default of 5, a character who exits at 10.0 s stays feared until about
        /// 15.0 s.
        /// </summary>
        private void Update()
        {
            if (IsActive) {
                foreach (Character character in affected)
                {
                    Feared feared = character.GetComponent<Feared>();

                    if (feared == null)
                    {
                        feared = character.gameObject.AddComponent<Feared>();
                        // FearSource is set only when the component is first added, so an existing
                        // Feared keeps its earlier source.
                        feared.FearSource = this.gameObject;
                    }

                    feared.TimeLeft = FearDuration;
                }
            }
        }
    }
}
