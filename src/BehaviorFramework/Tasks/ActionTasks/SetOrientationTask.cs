/*
 * Turns the character to face either a position or a direction taken from behavior variables, and
 * succeeds.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class SetOrientationTask : ActionTask
    {
        private string posVarName;
        private string dirVarName;

        private Vector3 position;
        private Character character;
        
        public SetOrientationTask(Behavior behavior, string posVarName = null, string dirVarName = null) : base(behavior)
        {
            this.posVarName = posVarName;
            this.dirVarName = dirVarName;
        }

        public override void Setup()
        {
            base.Setup();
            
            character = behavior.Owner.GetComponent<Character>();
        }
        public override TaskState Run()
        {
            base.Run();
            
            Vector3 dir = new Vector3();
            Vector3 pos = new Vector3();

            // A position variable takes precedence over a direction variable; with neither name
            // set, dir stays zero.
            if (!string.IsNullOrEmpty(posVarName))
            {
                dir = behavior.GetVariable<Vector3>(posVarName) - behavior.Owner.transform.position;
            }
            else if (!string.IsNullOrEmpty(dirVarName))
            {
                dir = behavior.GetVariable<Vector3>(dirVarName);
            }

            
            
            // An owner at the origin and a target at (3,0,4) give a facing of (0.6,0,0.8); the
            // vertical part is kept, and a zero vector normalizes to zero.
            pos = dir.normalized;

            // The result is written straight to CurrentFacingDir, with no smoothing in this task.
            character.CurrentFacingDir = pos;
            state = TaskState.Success;
            
            return state;
        }

        public override string ToString()
        {
            return "SetOrientation"; 
        }
    }
}
