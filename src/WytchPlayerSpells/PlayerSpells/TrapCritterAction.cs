/*
 * Trap spell action. Execute arms the trap and reveals the bait after a short delay. Any collider
 * entering the area whose Character's entity carries the critter keyword is killed, while the trap
 * fires, plays its sound and particles, hides the bait and destroys itself shortly after.
 */
using DG.Tweening;
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class TrapCritterAction : SpellAction
    {
        public bool IsActive;
        public float SetBaitDelay = .5f;
        public float DestroyTrapDelay = .5f;
        public ParticleSystem actionParticle;
        public KeyWord critterKeyword;
        public GameObject bait;
        Trap trap;

        /// <summary>
        /// The bait starts hidden. The Trap component must sit on this same object so that
        /// OnAreaEffectEnter can fire it.
        /// </summary>
        void Awake()
        {
            bait.SetActive(false);
            trap = GetComponent<Trap>();
        }

        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);
            IsActive = true;

            // The trailing true makes DOTween run the delay on unscaled time, so pausing or
            // slowing game time does not hold back the bait.
            DOVirtual.DelayedCall(SetBaitDelay, () =>
            {
                bait.SetActive(true);
            }, true);
            return true;
        }

        public override void OnAreaEffectEnter(Collider collider)
        {
            // Each filter returns quietly; only a Character whose entity holds the critter keyword
            // springs the trap.
            if (!OnAreaEffectValidation()) return;
            if (!IsActive) return;

            var character = collider.gameObject.GetComponent<Character>();

            if (character == null) return;

            var entity = character.Entity;

            if (entity == null) return;

            if (KeywordFunctions.ContainsKeyword(entity.Keywords, critterKeyword))
            {
                
                WytchAudio.PostEvent("Play_sfx_trap", gameObject);
                trap.Fire();
                character.InstantDeath(true);

                if (actionParticle != null)
                {
                    // GetComponentsInChildren also returns the root's own system, so every system
                    // under the referenced particle object stops looping before the manager is
                    // asked for the effect by name.
                    foreach (var childParticle in actionParticle.transform.GetComponentsInChildren<ParticleSystem>())
                    {
                        var main = childParticle.main;
                        main.loop = false;
                    }

                    ParticleEffectManager.Instance.CreateEffect(gameObject, actionParticle.gameObject.name);
                }

                bait.SetActive(false);
                // Destroys the whole trap object after DestroyTrapDelay, also on unscaled time.
                DOVirtual.DelayedCall(DestroyTrapDelay, () =>
                {
                    Destroy(gameObject);
                }, true);
            }
        }
    }
}
