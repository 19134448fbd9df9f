/*
 * Puts the owner's character to sleep by calling SetSleep(true) on each run, then succeeds; the
 * Character is looked up in Setup, which must come first.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class SleepTask : ActionTask
    {
        private Character character;
        
        public SleepTask(Behavior behavior) : base(behavior)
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
            
            // Only true is passed here; this task never wakes the character.
            character.SetSleep(true);
            state = TaskState.Success;
            
            return state;   
        }

        public override string ToString()
        {
            return "Sleep";
        }
    }
}
