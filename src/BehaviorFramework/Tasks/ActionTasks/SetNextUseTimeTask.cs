/*
 * Stores a value from a caller-supplied function into the behavior's NextUseTime on each run and
 * succeeds.
 */
using System;
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class SetNextUseTimeTask : ActionTask
    {
        public Func<float> ValueGetter;
        
        public SetNextUseTimeTask(Behavior behavior, Func<float> valueGetter) : base(behavior)
        {
            ValueGetter = valueGetter;
        }

        public override TaskState Run()
        {
            base.Run();

            // The getter is called on every run rather than once, so each run may store a
            // different value.
            behavior.NextUseTime = ValueGetter();
            state = TaskState.Success;

            return state;
        }

        public override string ToString()
        {
            return "SetNextUseTime";
        }
    }
}
