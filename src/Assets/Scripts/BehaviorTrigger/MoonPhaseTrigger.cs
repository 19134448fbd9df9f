/*
 * Fires the behavior once during Initialize if the current moon phase equals the configured one;
 * the phase is not rechecked afterwards, so this trigger never undoes and never fires later.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System;

namespace Wytchwood
{
    [Serializable]
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public class MoonPhaseTrigger : BehaviorTrigger
    {
        public MoonPhase targetMoonPhase;

        public override void Initialize(Behavior behavior)
        {
            base.Initialize(behavior);

            if (TimeManager.Instance.CurrentMoonPhase == targetMoonPhase)
            {
                OnEvent_Trigger();
            }
        }

        protected override string GetHelpBoxText()
        {
            return "The behavior will be triggered while the named MoonPhase is active";
        }
    }
}
