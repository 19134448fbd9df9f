/*
 * Action task that marks the owner's Character as eating when the transform variable holds a live
 * object, and fails otherwise.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class StartEatingTask : ActionTask
    {
        public Character character;
        string transVarName;
        Transform trans;

        public StartEatingTask(Behavior behavior, string transVarName) : base(behavior)
        {
            this.transVarName = transVarName;
        }

        public override void Setup()
        {
            base.Setup();
            // Cached once here, so Run depends on Setup having run and on the owner having a
            // Character component.
            character = behavior.Owner.GetComponent<Character>();
        }

        public override TaskState Run()
        {
            // Get variable
            trans = behavior.GetVariable<Transform>(transVarName);
            // Unity's object truth test, so both null and destroyed transforms lead to Failure.
            if (trans)
            {
                character.IsEating = true;
                state = TaskState.Success;
            }
            else
                state = TaskState.Failure;

            return state;
        }

        public override string ToString()
        {
            return "StartEating";
        }
    }
}
