/*
 * Plays a random animation from Animations as a character action, waits for it to end, then
 * schedules the next use after a random delay. The tree stays locked from the first step until the
 * last.
 */
using UnityEngine;
using BehaviorFramework;
using System.Collections.Generic;
using Newtonsoft.Json;
using Wytchwood.Extensions;

namespace Wytchwood.Behaviors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayAnimationBehavior : Behavior
    {
        [JsonProperty]
        public List<string> Animations;
        /// <summary>
        /// Bounds in seconds for the random wait before the behavior can be used again; with the
        /// defaults at time 10, the next use falls between 12 and 14.
        /// </summary>
        [JsonProperty]
        public float DelayMin = 2f;
        [JsonProperty]
        public float DelayMax = 4f;

        protected override void SetupTasks()
        {
            root = new RootTask(this);
            root.AddChild(
                new SequenceTask(this, true, false).AddChildren
                (
                    new SetTreeLockTask(this, true),
                    new SetVariableTask(this, "AnimationName", () => { return RandomE.FromList(Animations); }),
                    new SetCharacterActionTask(this, "AnimationName"),
                    new WaitForActionEndTask(this),
                    new SetNextUseTimeTask(this, () => { return Time.time + UnityEngine.Random.Range(DelayMin, DelayMax); }),
                    new SetTreeLockTask(this, false)
                )
            );

            base.SetupTasks();
        }
    }
}
