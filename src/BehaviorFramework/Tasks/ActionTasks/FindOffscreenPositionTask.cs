using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class FindOffscreenPositionTask : ActionTask
    {
        private string posVarName;

        public FindOffscreenPositionTask(Behavior behavior, string posVarName) : base(behavior)
        {
            this.posVarName = posVarName;
        }
        
        public override void Setup()
        {
            base.Setup();

            behavior.CreateVariable<Vector3>(this.posVarName, null);
        }

        public override void OnStart()
        {
            base.OnStart();
            
            // Even though the character might be offscreen and we'd like to still hide,
            // It looks better if we get pretty close so it's natural
            Vector3 pos = behavior.Owner.transform.position;
            pos.x += 60.0f * (Random.value > 0.5f ? -1.0f : 1.0f);
            
            behavior.SetVariable(this.posVarName, pos);
        }

        public override TaskState Run()
        {
            base.Run();

            state = TaskState.Success;
            
            return state;
        }

        public override string ToString()
        {
            return "FindOffscreenPosition"; 
        }
    }
}
