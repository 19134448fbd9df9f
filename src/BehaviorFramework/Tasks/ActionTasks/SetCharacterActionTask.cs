/*
 * Starts a character action named by a behavior variable, passing either one value produced on
 * demand or a fixed property array. It reports Success or Failure from the character's own result.
 */
using System;
using BehaviorFramework;
using JetBrains.Annotations;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class SetCharacterActionTask : ActionTask
    {
        public object[] Properties;
        
        private string animVarName;
        private Func<object> valueGetter;
        private Character character;
        
        public SetCharacterActionTask(Behavior behavior, string animVarName, [CanBeNull] Func<object> valueGetter = null, object[] properties = null) : base(behavior)
        {
            this.animVarName = animVarName;
            this.valueGetter = valueGetter;
            this.Properties = properties;
        }
        
        public override void Setup()
        {
            base.Setup();
            
            character = behavior.Owner.GetComponent<Character>();
        }

        public override TaskState Run()
        {
            base.Run();

            string animName = behavior.GetVariable<string>(animVarName);

            // A missing name is treated as a setup error and throws instead of returning Failure.
            if (string.IsNullOrEmpty(animName))
            {
                throw new Exception("Missing animation name in SetCharacterActionTask");
            }

            bool success;
            
            // The getter takes precedence and is called on every run, with its result wrapped in a
            // one-element array; otherwise Properties is passed as is, possibly null.
            if (valueGetter != null) {
                success = character.SetAction(animName, new []{ valueGetter() });    
            } else {
                success = character.SetAction(animName, Properties);    
            }
            
            state = success ? TaskState.Success : TaskState.Failure;

            return state;
        }

        public override string ToString()
        {
            return "SetCharacterAction"; 
        }
    }
}
