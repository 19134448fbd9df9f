/*
 * Action task that stays Running until the current time passes nextFireAt, then succeeds and moves
 * nextFireAt forward by the delay variable.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class RateLimiterTask : ActionTask
    {
        private string delayVarName;

        private float nextFireAt;

        public RateLimiterTask(Behavior behavior, string delayVarName) : base(behavior)
        {
            this.delayVarName = delayVarName;
        }

        public override TaskState Run()
        {
            base.Run();
            
            if (nextFireAt < Time.time)
            {
                // The delay is read at each success, so a changed variable applies from the next
                // interval: a delay of 2 at time 10 gives the next success after 12.
                float delay = behavior.GetVariable<float>(delayVarName);

                nextFireAt = Time.time + delay;
                state = TaskState.Success;
                return state;
            }

            return TaskState.Running;
        }
  
        public override string ToString()
        {
            return "RateLimiter";
        }
    }
}
