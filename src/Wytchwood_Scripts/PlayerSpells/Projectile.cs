/*
 * Moves a spell missile once InitializeProjectile has supplied its speed, damage, effect, caster,
 * target and particle name; until then Update does nothing. Each frame it steps toward the
 * target's current position, so it follows a moving target. Within HitDistance it plays the
 * particle effect, applies the spell effect component, deals damage and destroys itself. If the
 * target is destroyed in flight, the projectile is destroyed with no effect.
 */
using System;
using UnityEngine;

namespace Wytchwood
{
    // A cast missile (ProjectileAction): flies to its target, then puts its spell effect on it, deals its damage and is gone.
    public class Projectile : MonoBehaviour
    {
        public float HitDistance = 0.25f;
        private float speed;
        private float damage;
        private SpellEffectProperties spellEffectProperties;
        private GameObject caster;
        private GameObject target;
        private string particleName;
        private bool initialized;

        public void InitializeProjectile(float speed, float damage, SpellEffectProperties spellEffectProperties, GameObject caster, GameObject target, string particleName)
        {
            this.speed = speed;
            this.damage = damage;
            this.spellEffectProperties = spellEffectProperties;
            this.caster = caster;
            this.target = target;
            this.particleName = particleName;
            initialized = true;
        }

        private void Update()
        {
            if (!initialized)
            {
                return;
            }
            if (target == null)
            {
                Destroy(gameObject);
                return;
            }
            Vector3 aim = target.transform.position;
            // MoveTowards never overshoots the aim point. At speed 10 and a 0.02 s frame it moves
            // at most 0.2 units, and it stops exactly on a target that is closer than that.
            transform.position = Vector3.MoveTowards(transform.position, aim, speed * Time.deltaTime);
            if (Vector3.Distance(transform.position, aim) <= HitDistance)
            {
                Hit();
            }
        }

        private void Hit()
        {
            initialized = false;
            if (!string.IsNullOrEmpty(particleName))
            {
                ParticleEffectManager.Instance.CreateEffect(target, particleName);
            }
            if (spellEffectProperties != null && spellEffectProperties.spellProperties.effectToApply != SpellEffects.None)
            {
                // The component class is found by the enum value's name prefixed with the
                // Wytchwood namespace, so a value X resolves to Wytchwood.X. Without an assembly
                // name, Type.GetType searches only the calling assembly and mscorlib.
                Type type = Type.GetType("Wytchwood." + spellEffectProperties.spellProperties.effectToApply);
                // An effect already on the target is only reset, so repeated hits do not add more
                // components. ActivateSpell runs only on a newly added component.
                if (target.GetComponent(type) is SpellEffect existing)
                {
                    existing.Reset();
                }
                else
                {
                    ((SpellEffect)target.AddComponent(type)).ActivateSpell(spellEffectProperties, caster);
                }
            }
            Health health = target.GetComponent<Health>();
            if (health != null && damage > 0)
            {
                // Fractional damage rounds up, so 2.1 becomes 3. Zero or negative damage skips
                // Health entirely.
                health.Lower(Mathf.CeilToInt(damage));
            }
            Destroy(gameObject);
        }
    }
}
