/*
 * Behavior that makes the owner stop, face the nearest entity matching its keywords, and warn it a
 * random number of times before storing the threat's position. Its settings come from the first
 * ProximityTrigger on the behavior when one exists, and otherwise from the serialized Range and
 * EntityKeywords. Each warning round locks the tree, stops movement and raises an alert, with an
 * optional warn animation and a random lead-in delay. Selecting the behavior sets IsHostile on rn,
 * and deselecting clears it.
 */
using System.Collections.Generic;
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WarnBehavior : Behavior
    {
        [JsonProperty] public float Range = 10;
        [JsonProperty] public float MinWarningDelay;
        [JsonProperty] public float MaxWarningDelay;
        [JsonProperty] public float MoveBetweenWarningTime = 1;
        [JsonProperty] public int MinNumWarnings = 1;
        [JsonProperty] public int MaxNumWarnings = 3;
        [JsonProperty] public List<string> EntityKeywords;
        [JsonProperty] public bool WarnAnimation;
        private bool fWarnAnimation;
        private float fMinNumWarnings;
        private float fMaxNumWarnings;
        private float fMinWarningDelay;
        private float fMaxWarningDelay;

        private FindNearestEntityTask findNearestEntityTask;

        private ProximityTrigger proximityTrigger;

        protected override void SetupTasks()
        {
            CharacterProperties cp = owner.GetComponent<Character>().CharacterProperties;

            proximityTrigger = null;
            // Only the first ProximityTrigger found is used; any later ones are ignored.
            foreach (BehaviorTrigger trigger in behaviorTriggers)
            {
                if (trigger is ProximityTrigger)
                {
                    proximityTrigger = (ProximityTrigger)trigger;
                    break;
                }
            }

            List<KeyWord> alertKeywords = new List<KeyWord>();

            if (proximityTrigger != null)
            {
                // The trigger's range overrides the serialized Range, and this value also feeds
                // every AlertTask built below.
                Range = proximityTrigger.Range;

                findNearestEntityTask = new FindNearestEntityTask(this, proximityTrigger.EntityKeywordNames.ToKeyWordList(), proximityTrigger.Range);
                alertKeywords = proximityTrigger.EntityKeywordNames.ToKeyWordList();
            }
            else
            {
                // Without a trigger, the search and the alerts use the serialized keyword names
                // and Range.
                findNearestEntityTask = new FindNearestEntityTask(this, EntityKeywords.ToKeyWordList(), Range);
                alertKeywords = EntityKeywords.ToKeyWordList();
            }

            // Warn sequence
            SequenceTask warnSequence = new SequenceTask(this, isTree: true, repeatWhilePassing: false, randomized: false);

            // The animated variant waits a random delay between MinWarningDelay and
            // MaxWarningDelay before alerting, then blocks until the warn action ends. The plain
            // variant alerts first and then waits a fixed 2 seconds. Both variants unlock the tree
            // as their last step.
            if (WarnAnimation)
            {
                warnSequence.AddChildren(
                    new SetTreeLockTask(this, locked: true),
                    new StopMovementTask(this),
                    new WaitTask(this, MinWarningDelay, MaxWarningDelay),
                    new AlertTask(this, Range, alertKeywords),
                    new SetVariableTask(this, "AnimationName", () => "warn"),
                    new SetCharacterActionTask(this,"AnimationName"),
                    new WaitForActionEndTask(this),
                    new SetTreeLockTask(this, locked: false)
    );
            }
            else
            {
                warnSequence.AddChildren(
                    new SetTreeLockTask(this, locked: true),
                    new StopMovementTask(this),
                    new AlertTask(this, Range, alertKeywords),
                    new WaitTask(this, 2),
                    new SetTreeLockTask(this, locked: false)
                );
            }

            // Main behavior sequence
            root = new RootTask(this);
            // FacePositionTask and the final SetVariableTask read TargetEntity through lambdas, so
            // the target is fetched only when those steps run, after findNearestEntityTask has
            // searched. Random.Range with int bounds excludes the maximum, hence MaxNumWarnings +
            // 1: with 1 and 3, the warn sequence repeats 1, 2 or 3 times.
            root.AddChild(
                new SequenceTask(this, true, false, false).AddChildren(
                    new StopMovementTask(this),
                    findNearestEntityTask,
                    new FacePositionTask(this, .3f, () => findNearestEntityTask.TargetEntity.transform),
                    new RepeaterTask(this, () => Random.Range(MinNumWarnings, MaxNumWarnings + 1), warnSequence),
                    new SetVariableTask(this, "ThreatPosition", () => findNearestEntityTask.TargetEntity.transform.position)
                )
        );

            base.SetupTasks();
        }

        public override void OnSelect()
        {
            base.OnSelect();
            rn.IsHostile = true;
        }

        public override void OnDeselect()
        {
            base.OnDeselect();
            Alerted alerted = owner.GetComponent<Alerted>();

            rn.IsHostile = false;
        }
    }
}
