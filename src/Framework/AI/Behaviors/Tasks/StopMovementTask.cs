/*
 * Action task that halts the owner's Character. It clears the steering direction and, when a
 * NavMesh agent is present and on the mesh, drops its path and velocity, then succeeds in every
 * case.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class StopMovementTask : ActionTask
    {
        private Character character;
        public StopMovementTask(Behavior behavior) : base(behavior)
        {
        }

        public override void Setup()
        {
            character = behavior.Owner.GetComponent<Character>();
            base.Setup();
        }

        public override TaskState Run()
        {
            base.Run();

            character.TargetMoveDir = Vector3.zero;

            if (character.NavMeshAgent != null)
            {
                // ResetPath is only valid for an agent placed on a NavMesh, so an off-mesh agent
                // is logged and left untouched.
                if (character.NavMeshAgent.isOnNavMesh)
                {
                    character.NavMeshAgent.ResetPath();
                    character.NavMeshAgent.velocity = Vector3.zero;
                }
                else
                {
                    Debug.Log("Cant stop Agent, not on NavMesh: " + character, character);
                }
            }

            state = TaskState.Success;
            return state;
        }

        public override string ToString()
        {
            return "StopMovement";
        }
    }
}
