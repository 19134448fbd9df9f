/*
 * Stops the owner in place: it clears the character's steering direction and, when a NavMeshAgent
 * is present, drops the agent's path and halts it, then succeeds.
 */
using BehaviorFramework;
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood.Behaviors
{
    public class RootedTask : ActionTask
    {
        private Character character;
        
        public RootedTask(Behavior behavior) : base(behavior)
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
                character.NavMeshAgent.ResetPath();
                character.NavMeshAgent.velocity = Vector3.zero;
                // With updatePosition off, the agent no longer moves the transform, and this task
                // never turns it back on.
                character.NavMeshAgent.updatePosition = false;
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
