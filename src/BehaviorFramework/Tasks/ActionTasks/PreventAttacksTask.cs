/*
 * Gives the owner a PreventAttacks component, adding one if needed, and passes it the configured
 * time before succeeding.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class PreventAttacksTask : ActionTask
    {
        private float time;
        
        public PreventAttacksTask(Behavior behavior, float time) : base(behavior)
        {
            this.time = time;
        }
        
        public override TaskState Run()
        {
            var hickup = behavior.Owner.GetComponent<PreventAttacks>();
            if (hickup == null)
            {
                // Added through AddComponentWithEvent; an existing component is reused, so
                // repeated runs only update its time.
                hickup = behavior.Owner.AddComponentWithEvent<PreventAttacks>();
            }

            hickup.UpdateTime(time);
                
            
            state = TaskState.Success;
            
            return state;   
        }

        public override string ToString()
        {
            return "PreventAttacks"; 
        }
    }
}
