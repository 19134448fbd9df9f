/*
 * Counts frame time until AmountOfTime seconds pass, then fires the behavior once and stops
 * counting until it is undone. The undo override resets the timer, so counting restarts from zero.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System;

namespace Wytchwood
{
    [Serializable]
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public class TimerTrigger : BehaviorTrigger  
    {
        public float AmountOfTime;

        /// <summary>
        /// Serialized so that a saved elapsed time carries over.
        /// </summary>
        [JsonProperty]
        private float timer;

        public override void Update()
        {
            if (IsTriggered)
            {
                // Only trigger once
                return;
            }

            timer += UnityEngine.Time.deltaTime;

            if (timer >= AmountOfTime)
            {
                OnEvent_Trigger();
                timer = 0f;
            }
        }

        protected override void OnEvent_UndoTrigger()
        {
            base.OnEvent_UndoTrigger();
            // Without this reset, a later run would start from whatever time was left over.
            timer = 0f;
        }

        protected override string GetHelpBoxText()
        {
            return "The behavior will be triggered when the timer runs out. The timer is in seconds.";
        }        
    }   
}
