/*
 * Spell effect that warps the character to a random NavMesh point when it wakes, then drops copies
 * of a chosen entity at intervals while the effect runs. SpellAwake chooses what to drop,
 * preferring the effect's target entity over the entity's hidden item, and fixes the interval.
 * Update compares the base class's elapsed time against a threshold that moves forward after each
 * drop.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    public class TeleportAndMoltEffect : SpellEffect
    {
        private Character character;
        private Entity entity;
        private float interval;
        private float spawnInterval;
        private GameObject targetEntityToSpawn;

        protected override void SpellAwake()
        {
            base.SpellAwake();

            character = GetComponent<Character>();
            entity = GetComponent<Entity>();

            if (currentSpellEffectProperties.targetEntity)
            {
                targetEntityToSpawn = currentSpellEffectProperties.targetEntity;
            }
            else if (entity.hiddenItem)
            {
                targetEntityToSpawn = entity.hiddenItem;
            }
            else
            {
                Debug.LogError(gameObject.name + " does not have an appropriate entity assigned. Ending SpellEffect.");
                OnEffectEnd();
            }

            // Example: duration 6 and frequency 3 give an interval of 2. Because spawnInterval
            // starts at 0, drops happen when elapsed reaches 0, 2, 4 and so on, with the first on
            // the first Update.
            interval = currentSpellEffectProperties.duration / currentSpellEffectProperties.frequency;

            Vector2 offset = Random.insideUnitCircle * currentSpellEffectProperties.radius;
            Vector3 target = new Vector3(offset.x, 0, offset.y);
            NavMeshHit hit;
            // Searches within 3 units of the random spot using area mask 1, then warps the agent
            // to the sampled point.
            NavMesh.SamplePosition(character.NavMeshAgent.transform.position + target, out hit, 3, 1);
            character.NavMeshAgent.Warp(hit.position);
        }

        protected override void Update()
        {
            base.Update();

            if (elapsed >= spawnInterval)
            {
                SpawnEntity();
                spawnInterval += interval;
            }
        }

        private void SpawnEntity()
        {
            // Severity is truncated to an int, so 2.7 drops two items per tick and anything below
            // 1 drops none.
            for (int i = 0; i < (int)currentSpellEffectProperties.severity; i++)
            {
                LootManager.Instance.Drop(transform.position, targetEntityToSpawn, 1, false, -1f, false);
                Debug.Log(gameObject.name + " molted " + targetEntityToSpawn.name);
            }
        }

        public override void Reset()
        {
            base.Reset();
        }
    }
}
