/*
 * Makes the owner walk after the nearest entity that matches its keywords, passing FollowDistance
 * to the walk task, and raises IsFollowing on rn while the behavior is selected. Target selection
 * takes keywords and range from the first ProximityTrigger, or from the serialized EntityKeywords
 * and Range when there is none. PrioritizePlayer goes to the search in both cases.
 */
using UnityEngine;
using BehaviorFramework;
using System.Collections.Generic;
using Newtonsoft.Json;
using Wytchwood.Extensions;

namespace Wytchwood.Behaviors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FollowBehavior : Behavior
    {
        [JsonProperty]
        public float FollowDistance = 2f;
        [JsonProperty]
        public float Range = 10f;
        [JsonProperty]
        public List<string> EntityKeywords;
        /// <summary>
        /// Forwarded to the nearest-entity search in both target-selection paths.
        /// </summary>
        [JsonProperty]
        public bool PrioritizePlayer = false;

        private FindNearestEntityTask findNearestEntityTask;
        private ProximityTrigger proximityTrigger;
        protected override void SetupTasks()
        {
            proximityTrigger = null;
            foreach (BehaviorTrigger trigger in behaviorTriggers)
            {
                if (trigger is ProximityTrigger)
                {
                    proximityTrigger = (ProximityTrigger)trigger;
                    break;
                }
            }

            if (proximityTrigger != null)
            {
                findNearestEntityTask = new FindNearestEntityTask(this, proximityTrigger.EntityKeywordNames.ToKeyWordList(), proximityTrigger.Range, PrioritizePlayer);
            }
            else
                findNearestEntityTask = new FindNearestEntityTask(this, EntityKeywords.ToKeyWordList(), Range, PrioritizePlayer);

            root = new RootTask(this);
            root.AddChild(
                new SequenceTask(this, true, false).AddChildren(
                    findNearestEntityTask,
                    new SetVariableTask(this, "TargetPosition", () => { return findNearestEntityTask.TargetEntity; }),
                    new NavMeshWalkToTransformTask(this, FollowDistance, "TargetPosition", 0f, true)
                    )
                );

            base.SetupTasks();
        }


        public override void OnSelect()
        {
            base.OnSelect();
            // Set after the base call and cleared after base deselection, so IsFollowing is true
            // only between selection and deselection.
            rn.IsFollowing = true;
        }

        public override void OnDeselect()
        {
            base.OnDeselect();
            rn.IsFollowing = false;
        }
    }
}
