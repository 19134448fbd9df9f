/*
 * Reveals invisible entities near the player that are weak to the InventoryItem on this same
 * object. Execute runs the base effects, collects every Entity within one and a half times range
 * that has a matching tiered weakness, and spawns a target effect on each one. It then calls
 * SetRevealed(true) on those that carry an InvisibleCharacter. The result reports whether any
 * matching entity was found, even if none of them was invisible.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public class RevealShrineDoorAction : SpellAction
    {
        [Header("Objective"), Space]
        [Tooltip("Once this objective is completed, the item's functionality will change from checking for a tutorial to checking for entity's with it as a weakness")]
        public WytchQuestObjective doorRevealedObjective;

        [Header("Gameplay Parameters"), Space]
        public LayerMask entityCheck;


        public float range;


        private GameObject targetEntity;
        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);
            // The search radius is range scaled by 1.5. For example, a range of 4 searches 6 units
            // around the player, limited to the entityCheck layers.
            Collider[] colliders = Physics.OverlapSphere(Player.Instance.transform.position, range*1.5f, entityCheck);
            List<Entity> entitiesToReveal = new List<Entity>();
            foreach (Collider collider in colliders)
            {
                Entity entity = collider.gameObject.GetComponent<Entity>();
                if (entity)
                {

                    foreach (TieredWeakness tieredWeakness in entity.tieredWeaknesses)
                    {
                        // The item is compared with this object's own InventoryItem. An entity
                        // with two matching weaknesses is added twice.
                        if (tieredWeakness.item == GetComponent<InventoryItem>())
                        {
                            entitiesToReveal.Add(entity);
                            if (ExecuteParticleEffectTarget != null)
                            {
                                MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(entity.gameObject, ExecuteParticleEffectTarget.gameObject.name);
                            }
                        }

                    }
                }

            }

            // Returning true only needs a matching entity. Revealed entities get a second target
            // effect on top of the one spawned during the search.
            if (entitiesToReveal.Count > 0)
            {
                foreach (Entity revealMe in entitiesToReveal)
                {
                    InvisibleCharacter invisibleCharacter = revealMe.GetComponent<InvisibleCharacter>();

                    if (invisibleCharacter)
                    {
                        invisibleCharacter.SetRevealed(true);
                        if (ExecuteParticleEffectTarget != null)
                        {
                            MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(invisibleCharacter.gameObject, ExecuteParticleEffectTarget.gameObject.name);
                        }
                    }

                }

                return true;
            }

            return false;

            
        }

        public static MBEvents.MBEvent HackyShittyEventForTutorial { get; } = new MBEvents.MBEvent();
    }
}
