/*
 * Keeps an action task running until a fixed or randomly lengthened time has passed, then reports
 * success. OnStart fixes the target time through SetTime and can attach an Idle component lasting
 * that long; Run then advances a private clock by each frame's delta until it reaches the target.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class WaitTask : ActionTask
    {
        public float WaitTime;
        public float MinRandTimeModifier;
        public float MaxRandTimeModifier;

        private float currentTime;
        private float targetTime;
        private bool makeIdle;

        public WaitTask(Behavior behavior, float waitTime, bool makeIdle = false) : base(behavior)
        {
            WaitTime = waitTime;
            MinRandTimeModifier = 0;
            MaxRandTimeModifier = 0;
            this.makeIdle = makeIdle;
        }

        /// <summary>
        /// The minimum becomes the base time and the spread becomes the random modifier, so for 2
        /// and 5 the wait falls between 2 and 5 seconds.
        /// </summary>
        public WaitTask(Behavior behavior, float waitTimeMin, float waitTimeMax, bool makeIdle = false) : base(behavior)
        {
            WaitTime = waitTimeMin;
            MinRandTimeModifier = 0;
            MaxRandTimeModifier = waitTimeMax - waitTimeMin;
            this.makeIdle = makeIdle;
        }

        public override void OnStart()
        {
            // The time when to stop and succeed
            SetTime();

            if (makeIdle)
            {
                Idle idleComponent = behavior.Owner.AddComponentWithEvent<Idle>();
                idleComponent.TimeToLive = targetTime - currentTime;
            }
        }

        public override TaskState Run()
        {
            base.Run();

            // Increment Time
            currentTime += Time.deltaTime;

            // If time has past, we will return a success
            if (currentTime < targetTime)
                state = TaskState.Running;
            else
                state = TaskState.Success;

            return state;
        }

        void SetTime()
        {
            // The clock starts at game time and Run adds frame deltas to it, so targetTime minus
            // currentTime is the time left.
            currentTime = Time.time;
            targetTime = currentTime + WaitTime;

            // With equal bounds the random part is skipped, as with the single-time constructor
            // where both are zero.
            if (!Mathf.Approximately(MinRandTimeModifier, MaxRandTimeModifier))
                targetTime += Random.Range(MinRandTimeModifier, MaxRandTimeModifier);
        }

        public override string ToString()
        {
            return "Wait";
        }
    }
}
