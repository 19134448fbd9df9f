/*
 * Turns the caster into a nearby entity that is weak to a particular mirror item. CanExecute
 * searches a sphere around the player for the first Entity whose tiered weaknesses include
 * glamorizeMirror and stores it. Execute then uses that stored target: it attaches a
 * ShapeShiftEffect to the effector, configures it with the duration and the target, and activates
 * it. CanExecute must therefore run before Execute.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Glamorize : SpellAction
    {
        public float checkRadius;
        public float duration;
        public LayerMask entityCheck;
        public InventoryItem glamorizeMirror;

        /// <summary>
        /// Written only by CanExecute. A failed search leaves the previous value in place.
        /// </summary>
        private GameObject targetEntity;
        public override bool CanExecute() {
            base.CanExecute();

            // Which entity wins depends on the order OverlapSphere returns colliders in, not on
            // distance.
            Collider[] hits = Physics.OverlapSphere(Player.Instance.transform.position, checkRadius, entityCheck);

            foreach(Collider hit in hits)
            {
                Entity entity = hit.gameObject.GetComponent<Entity>();
                if (entity)
                {
                    print(entity.gameObject.name + " " + hit.gameObject.layer + " "+ LayerMask.LayerToName(hit.gameObject.layer));
                    foreach (TieredWeakness tieredWeakness in entity.tieredWeaknesses)
                    {
                        if(tieredWeakness.item == glamorizeMirror)
                        {
                            targetEntity = entity.gameObject;
                            return true;
                        }
                       
                    }
                }

            }



            return false;
        }
        public override bool Execute(GameObject effector = null)
        {
            // This override skips the base Execute, so the base spell effect, audio and camera
            // shake do not run here.
            ShapeShiftEffect shapeShiftEffect = effector.AddComponent(typeof(ShapeShiftEffect)) as ShapeShiftEffect;
            shapeShiftEffect.SetCustom(duration, targetEntity);
            shapeShiftEffect.ActivateSpell(spellEffectProperty, gameObject);

            if (ExecuteParticleEffectCast != null)
            {
                // The cast effect is spawned on the player, and the target effect on the effector.
                MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(Player.Instance.gameObject, ExecuteParticleEffectCast.gameObject.name);
            }

            if (ExecuteParticleEffectTarget != null)
            {
                MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(effector, ExecuteParticleEffectTarget.gameObject.name);
            }

            return true;
        }
    }
}
