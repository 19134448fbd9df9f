/*
 * Action task that, on each run, asks InteractionManager to alert threats matching the given
 * keywords within alertRange of the owner, passing the owner's Entity along, and reports success
 * the same tick.
 */
using BehaviorFramework;
using UnityEngine;
using System.Collections.Generic;

namespace Wytchwood.Behaviors
{
    public class AlertTask : ActionTask
    {
        List<KeyWord> entityKeywords;
        float alertRange;

        public AlertTask(Behavior behavior, float alertRange, List<KeyWord> entityKeywords) : base(behavior)
        {
            this.alertRange = alertRange;
            this.entityKeywords = entityKeywords;
        }

        public override TaskState Run()
        {
            base.Run();

            InteractionManager.Instance.AreaAlertThreats(behavior.Owner.transform.position, alertRange, entityKeywords, behavior.Owner.GetComponent<Entity>());

            state = TaskState.Success;

            return state;
        }

        public override string ToString()
        {
            return "AlertThreats";
        }
    }
}
