/*
 * Spell effect that, on waking, warps the character to the NavMesh point nearest a random spot
 * within the effect radius. Update and Reset only defer to the base class.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    public class TeleportEffect : SpellEffect
    {
        private Character character;

        protected override void SpellAwake()
        {
            base.SpellAwake();

            character = GetComponent<Character>();

            Vector2 offset = Random.insideUnitCircle * currentSpellEffectProperties.radius;
            Vector3 target = new Vector3(offset.x, 0, offset.y);
            NavMeshHit hit;
            // The search reaches 3 units from the random spot and uses area mask 1.
            NavMesh.SamplePosition(character.NavMeshAgent.transform.position + target, out hit, 3, 1);
            character.NavMeshAgent.Warp(hit.position);
        }

        protected override void Update()
        {
            base.Update();
        }

        public override void Reset()
        {
            base.Reset();
        }
    }
}
