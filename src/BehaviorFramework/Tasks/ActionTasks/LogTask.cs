/*
 * Writes its Message to the Unity console each time it runs and always succeeds; Message is
 * public, so it can be changed after construction.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class LogTask : ActionTask
    {
        public string Message;
        
        public LogTask(Behavior behavior, string message) : base(behavior)
        {
            this.Message = message;
        }
        
        public override TaskState Run()
        {
            base.Run();
            
            Debug.Log(Message);
            
            state = TaskState.Success;
            return state;   
        }

        public override string ToString()
        {
            return "Log";
        }
    }
}
