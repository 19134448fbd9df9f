/*
 * Spell action that scans colliders within Range of the player for an Entity whose tiered
 * weaknesses include this object's InventoryItem. It adds RemoteControlledCharacter to that object
 * and, if a target particle effect is set, spawns it there. At most one target is taken per call,
 * and the method returns true whether or not one was found.
 */
using UnityEngine;
using MBEvents;

namespace Wytchwood
{
    public class TakeControl : SpellAction
    {
        public float Range = 5;

        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            InventoryItem item = GetComponent<InventoryItem>();
            
            foreach (Collider col in Physics.OverlapSphere(Player.Instance.transform.position, Range))
            {
                Entity entity = col.GetComponent<Entity>();
                bool foundWeakness = false;

                if (entity)
                {
                    // Each weakness item is compared with this item using ==, and the loop stops
                    // at the first match.
                    foreach (TieredWeakness weakness in entity.tieredWeaknesses)
                    {
                        if (weakness.item == item)
                        {
                            foundWeakness = true;
                            break;
                        }
                        else
                        {
                            foundWeakness = false;
                        }
                    }
                }

                if (foundWeakness)
                {
                    col.gameObject.AddComponent<RemoteControlledCharacter>();

                    if (ExecuteParticleEffectTarget != null)
                    {
                        MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(col.gameObject, ExecuteParticleEffectTarget.gameObject.name, null, null, false);
                    }    

                    // Stopping here means only the first matching collider is taken over.
                    break;
                }
            }

            return true;
        }
    }
}
