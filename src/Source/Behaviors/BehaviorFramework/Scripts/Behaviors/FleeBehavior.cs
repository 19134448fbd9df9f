/*
 * Makes the owner run from the nearest entity that matches a keyword list. SetupTasks takes
 * keywords and range from the first ProximityTrigger on the behavior, falling back to the
 * serialized EntityKeywords and Range. It reads the run speed from the owner's Character. The tree
 * finds the threat and stores its transform as Threat. Only when a retreat point between
 * RetreatMinRange and RetreatMaxRange is found does it lock the tree, raise an alert, walk there
 * and unlock.
 */
using UnityEngine;
using BehaviorFramework;
using Wytchwood.Extensions;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Wytchwood.Behaviors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FleeBehavior : Behavior
    {
        /// <summary>
        /// Range and EntityKeywords are used for the search only when no ProximityTrigger is
        /// attached; EntityKeywords also feeds the alert step in both cases.
        /// </summary>
        [JsonProperty]
        public float Range = 5f;
        [JsonProperty]
        public List<string> EntityKeywords;
        /// <summary>
        /// Minimum and maximum distance passed to the retreat-position search.
        /// </summary>
        [JsonProperty]
        public float RetreatMinRange = 5f;
        [JsonProperty]
        public float RetreatMaxRange = 10f;

        private FindNearestEntityTask findNearestEntityTask;
        private ProximityTrigger proximityTrigger;

        protected override void SetupTasks()
        {
            proximityTrigger = null;
            // Only the first ProximityTrigger is used; later ones are ignored.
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
                findNearestEntityTask = new FindNearestEntityTask(this, proximityTrigger.EntityKeywordNames.ToKeyWordList(), proximityTrigger.Range, false);
            }
            else
                findNearestEntityTask = new FindNearestEntityTask(this, EntityKeywords.ToKeyWordList(), Range, false);

            Character character = Owner.GetComponent<Character>();
            // Stays 0 when the owner has no Character, and that value is then passed as the walk
            // speed.
            float runSpeed = 0;
            if (character != null)
            {
                runSpeed = character.CharacterProperties.RunSpeed;
            }

            root = new RootTask(this);
            root.AddChild(
                new SequenceTask(this, true, false).AddChildren(
                    findNearestEntityTask,
                    new SetVariableTask(this, "Threat", () => { return findNearestEntityTask.TargetEntity.transform; }),
                    new IfFindRetreatPositionTask(this, "Threat", "RetreatPosition", RetreatMinRange, RetreatMaxRange,
                        new SequenceTask(this, true, false).AddChildren
                        (
                            new SetTreeLockTask(this, true),
                            new SetCharacterAlertTask(this, true, EntityKeywords.ToKeyWordList(), 8f),
                            new NavMeshWalkToPositionTask(this, 1f, "RetreatPosition", runSpeed, true),
                            new SetTreeLockTask(this, false)
                        ),
                        null
                    )
                    )
                );

            base.SetupTasks();
        }
    }
}
