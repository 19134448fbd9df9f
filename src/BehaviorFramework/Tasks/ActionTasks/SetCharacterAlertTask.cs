/*
 * Turns the owner's Alerted component on or off and always succeeds: false removes the component,
 * while true adds it if missing and refreshes its remaining time.
 */
using System.Collections.Generic;
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class SetCharacterAlertTask : ActionTask
    {
        private bool status;
        private float timeToLive;
        private List<KeyWord> threatKeywords;

        public SetCharacterAlertTask(Behavior behavior, bool status, List<KeyWord> threatKeywords, float timeToLive = 8f) : base(behavior)
        {
            this.status = status;
            this.threatKeywords = threatKeywords;
            this.timeToLive = timeToLive;
        }
        
        public override TaskState Run()
        {
            base.Run();
            if (!status)
            {
                Object.Destroy(behavior.Owner.GetComponent<Alerted>());
            }
            else
            {
                var alerted = behavior.Owner.GetComponent<Alerted>();
                // Threats are set only when the component is first added, so an existing component
                // keeps the threat list it was given earlier.
                if (alerted == null)
                {
                    alerted = behavior.Owner.AddComponentWithEvent<Alerted>();
                    alerted.SetThreats(this.threatKeywords);
                    
                }
                // The timer is reset to timeToLive, 8 by default, on every alerted run, whether or
                // not the component is new.
                alerted.TimeLeft = timeToLive;
            }
            state = TaskState.Success;
            
            return state;   
        }

        public override string ToString()
        {
            return "SetCharacterAlert";
        }
    }
}
