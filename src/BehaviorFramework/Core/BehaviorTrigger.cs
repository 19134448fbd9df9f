using System;
using Newtonsoft.Json;

namespace BehaviorFramework
{
    /// <summary>
    /// Makes its behaviour eligible while it is triggered. Subclasses fire and undo it (OnEvent_Trigger /
    /// OnEvent_UndoTrigger, both idempotent: the behaviour hears only changes) from events or from Update, which the
    /// controller calls every frame. Configured by JSON.
    /// </summary>
    [Serializable]
    public abstract class BehaviorTrigger
    {
        [JsonIgnore]
        protected Behavior behavior;

        [JsonIgnore]
        public bool IsTriggered { get; private set; }

        public virtual void OnEnable(Behavior behavior)
        {
            this.behavior = behavior;
        }

        public virtual void Initialize(Behavior behavior)
        {
            this.behavior = behavior;
        }

        public virtual void Update()
        {
        }

        public virtual void Cleanup()
        {
        }

        protected virtual void OnEvent_Trigger()
        {
            if (!IsTriggered)
            {
                IsTriggered = true;
                behavior.Trigger(true);
            }
        }

        protected virtual void OnEvent_UndoTrigger()
        {
            if (IsTriggered)
            {
                IsTriggered = false;
                behavior.Trigger(false);
            }
        }

        protected virtual string GetHelpBoxText()
        {
            return string.Empty;
        }
    }
}
