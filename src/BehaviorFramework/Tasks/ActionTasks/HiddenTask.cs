/*
 * Marks the owner's Character as hidden and succeeds on every run; the Character is looked up in
 * Setup, so Setup must run before Run.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class HiddenTask : ActionTask
    {
        private Character character;
        
        public HiddenTask(Behavior behavior) : base(behavior)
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

            // This task only sets the flag to true.
            character.IsHidden = true;
            
            state = TaskState.Success;
            
            return state;   
        }

        public override string ToString()
        {
            return "Hidden"; 
        }
    }
}
