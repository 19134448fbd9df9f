/*
 * Task that, on start, sets the given Behaviour's enabled flag to the stored status and succeeds
 * at once, so it never stays in a running state.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class EnableComponentTask : ActionTask
    {
        public EnableComponentTask(Behavior behavior, Behaviour component, bool status) : base(behavior)
        {
            this.component = component;
            this.status = status;
        }

        Behaviour component;
        bool status;

        public override void OnStart()
        {
            component.enabled = status;
            state = TaskState.Success;
        }

        public override string ToString()
        {
            return "EnableComponent";
        }
  }
}
