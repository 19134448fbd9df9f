/*
 * Makes the host flee at double speed and drop copies of an item at a steady rate while the effect
 * lasts, then restores normal movement when it ends. The dropped item is the effect properties'
 * target entity, or failing that, the host entity's hidden item.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood
{
    public class MoltAndFleeEffect : SpellEffect
    {
        private Character character;
        private Entity entity;
        /// <summary>
        /// Time between drops, set in SpellAwake; spawnInterval holds the elapsed time of the next
        /// drop and starts at 0.
        /// </summary>
        private float interval;
        private float spawnInterval;
        private GameObject targetEntityToSpawn;

        protected override void SpellAwake()
        {
            base.SpellAwake();

            character = GetComponent<Character>();
            character.IsFeared = true;
            character.movementMultiplier = 2f;

            // An NPC host without a FleeBehavior ends the effect at once; the player instead runs
            // from the spell source's transform.
            if (!GetComponent<Player>())
            {
                if (GetComponent<UtilityTreeController>().GetBehavior("FleeBehavior") == null)
                {
                    OnEffectEnd();
                    return;
                }
            }

            else if (GetComponent<Player>())
            {
                character.SetRunawaySource(spellSource.transform);
            }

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

            // The spacing uses the properties' duration even after SetCustom. A duration of 6 and
            // a frequency of 3 give 2 seconds, so drops come at 0, 2, 4 and so on. A frequency of
            // 0 with a positive duration makes the interval infinite, leaving only the first drop.
            interval = currentSpellEffectProperties.duration / currentSpellEffectProperties.frequency;
        }

        protected override void Update()
        {
            base.Update();

            // At most one drop per frame, even when a long frame passes several intervals. The
            // first drop comes on the first active frame, because spawnInterval starts at 0.
            if (elapsed >= spawnInterval)
            {
                SpawnEntity();
                spawnInterval += interval;
            }
        }

        private void SpawnEntity()
        {
            // The cast truncates severity: 2.7 drops 2 items per spawn, and any value below 1
            // drops none.
            for (int i = 0; i < (int)currentSpellEffectProperties.severity; i++)
            {
                LootManager.Instance.Drop(transform.position, targetEntityToSpawn, 1, false, -1, false);
                Debug.Log(gameObject.name + " molted " + targetEntityToSpawn.name);
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Resets the drop schedule together with the elapsed clock, so drops start again from
            // the beginning.
            spawnInterval = 0f;
        }

        public override void RemoveSpell()
        {
            OnEffectEnd();
            base.RemoveSpell();
        }

        public override void OnEffectEnd()
        {
            character.movementMultiplier = 1f;
            character.SetRunawaySource(null);
            character.IsFeared = false;
            base.OnEffectEnd();
        }
    }
}
