/*
 * Reads a Transform from a behavior variable and has the interaction manager make the owner
 * interact with its GameObject, succeeding if the transform exists.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class InteractWithTransformTask : ActionTask
    {
        private string transVarName;
        private Transform trans;

        public InteractWithTransformTask(Behavior behavior, string transVarName) : base(behavior)
        {
            this.transVarName = transVarName;
        }
        
        public override TaskState Run()
        {
            // Read on every run, so it uses whatever the variable holds at that moment.
            trans = behavior.GetVariable<Transform>(transVarName);

            // Unity's boolean check treats a destroyed transform like null, so either case gives
            // Failure.
            if (trans)
            {
                InteractionManager.Instance.Interact(behavior.Owner, trans.gameObject);
                state = TaskState.Success;
            }
            else
            {
                state = TaskState.Failure;
            }
            
            return state;
        }
        
        public override string ToString()
        {
            return "InteractWithTransform"; 
        }
    }
}
