/*
 * Keeps the owner still and rooted and, when Hidden is set, runs the hiding task; switching the
 * trigger off clears the hidden state. Hidden is copied into a tree variable at setup, and the
 * conditional reads that copy.
 */
using UnityEngine;
using BehaviorFramework;
using Newtonsoft.Json;

namespace Wytchwood.Behaviors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class HiddenBehavior : Behavior
    {
        [JsonProperty]
        public bool Hidden = false;

        public override void Init(UtilityTreeController controller, int index)
        {
            base.Init(controller, index);
            // rn is rebound to the owner's Character, which Trigger uses to clear IsHidden.
            rn = owner.GetComponent<Character>();
        }

        protected override void SetupTasks()
        {
            CreateVariable("Hidden", Hidden);

            root = new RootTask(this);
            root.AddChildren
                (
                new SequenceTask(this, true, false).AddChildren(
                    new StopMovementTask(this),
                    new RootedTask(this),
                    new ConditionalTask(this, () =>
                    {
                        return GetVariable<bool>("Hidden");
                    },
                        new HiddenTask(this)
                    )
                    )
                );

            base.SetupTasks();
        }

        public override bool Trigger(bool triggerOn)
        {
            bool result = base.Trigger(triggerOn);
            // Clears IsHidden only when this behavior was configured to hide, after the base
            // trigger has run.
            if (!triggerOn && Hidden)
            {
                rn.IsHidden = false;
            }
            return result;
        }
    }
}
