/*
 * Fires a projectile from the player at the nearest entity that is weak to this action's item.
 * CanExecute finds and caches that target, so it must run before Execute. Execute spawns the
 * projectile at the player, plays a cast particle on the effector if one is set, and hands the
 * projectile its speed, damage, spell properties, the player as source, the target and the
 * target-particle name.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class ProjectileAction : SpellAction
    {
        private bool targetInRange;
        public LayerMask entityCheck;
        public float range;
        private GameObject targetEntity;
        public GameObject projectile;
        public float damage;
        public float speed;
        public InventoryItem thisItem;

        public void Awake()
        {
            // Falls back to an InventoryItem on the same object when none is assigned in the
            // inspector.
            if (thisItem == null)
            {
                thisItem = GetComponent<InventoryItem>();
            }
        }

        public override bool CanExecute()
        {
            var comparisonDistance = Mathf.Infinity;
            targetEntity = null;
            foreach (var c in Physics.OverlapSphere(Player.Instance.transform.position, range, entityCheck))
            {
                var distance = Vector3.Distance(c.transform.position, Player.Instance.transform.position);
                var entity = c.gameObject.GetComponent<Entity>();
                if (entity)
                {
                    // An entity qualifies if any of its tiered weaknesses names this item. With
                    // qualifying entities at 3 and 5 units, the one at 3 becomes targetEntity; if
                    // none qualify, it stays null and the method returns false.
                    foreach (var weakness in entity.tieredWeaknesses)
                    {
                        if (weakness.item == thisItem && distance < comparisonDistance)
                        {
                            comparisonDistance = distance;
                            targetEntity = entity.gameObject;
                        }
                    }
                }
            }

            if (targetEntity != null) return true;

            return false;
        }

        public override bool Execute(GameObject effector = null)
        {
            if (ExecuteParticleEffectCast != null)
                ParticleEffectManager.Instance.CreateEffect(effector, ExecuteParticleEffectCast.gameObject.name);

            var spawn = Instantiate(projectile);
            spawn.transform.position = Player.Instance.transform.position;

            string idString = null;
            if (ExecuteParticleEffectTarget) idString = ExecuteParticleEffectTarget.name;

            spawn.GetComponent<Projectile>().InitializeProjectile(speed, damage, spellEffectProperty, Player.Instance.gameObject, targetEntity, idString);
            return true;
        }
    }
}
