/*
 * Stops the owner's movement and, when Sleep is set, runs the sleep task; switching the trigger
 * off wakes the character. Sleep is copied into a tree variable at setup, and the conditional
 * reads that copy.
 */
using UnityEngine;
using BehaviorFramework;
using Newtonsoft.Json;

namespace Wytchwood.Behaviors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class IncapacitatedBehavior : Behavior
    {
        [JsonProperty]
        public bool Sleep = false;

        Character character;

        public override void Init(UtilityTreeController controller, int index)
        {
            base.Init(controller, index);
            // Cached for Trigger, which calls SetSleep(false) on it.
            character = owner.GetComponent<Character>();
        }

        protected override void SetupTasks()
        {
            CreateVariable("Sleep", Sleep);

            root = new RootTask(this);
            root.AddChildren
                (
                new SequenceTask(this, true, false).AddChildren(
                    new StopMovementTask(this),
                    new ConditionalTask(this, () =>
                    {
                        return GetVariable<bool>("Sleep");
                    },
                        new SleepTask(this)
                    )
                    )
                );

            base.SetupTasks();
        }

        public override bool Trigger(bool triggerOn)
        {
            bool result = base.Trigger(triggerOn);
            // Wakes the character only if this behavior was configured to sleep; the base trigger
            // result is returned unchanged.
            if (!triggerOn && Sleep)
            {
                character.SetSleep(false);
            }
            return result;
        }
    }
}
