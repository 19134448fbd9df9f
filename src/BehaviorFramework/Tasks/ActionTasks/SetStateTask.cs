/*
 * Calls a named public method on a given component through reflection, passing a single bool: true
 * when the task runs, or any value through ManualSetState.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class SetStateTask : ActionTask
    {
        private Character character;
        private MonoBehaviour Component;
        private string MethodName;
        
        public SetStateTask(Behavior behavior, string methodName, MonoBehaviour component) : base(behavior)
        {
            MethodName = methodName;
            Component = component;
        }

        public override void Setup()
        {

            character = behavior.Owner.GetComponent<Character>();
            base.Setup();
        }

        public override TaskState Run()
        {
            base.Run();
            
            
            object[] parameters = new object[1];
            parameters[0] = true;
            // The method is looked up by name on every call; it must be public and accept one
            // bool, or the call throws.
            Component.GetType().GetMethod(MethodName).Invoke(Component, parameters);
            
            
            state = TaskState.Success;
            
            return state;   
        }

        /// <summary>
        /// Lets other code pass false as well as true, outside the normal run of the task.
        /// </summary>
        public void ManualSetState(bool set)
        {
            object[] parameters = new object[1];
            parameters[0] = set;
            Component.GetType().GetMethod(MethodName).Invoke(Component, parameters);
        }
        
        public override string ToString()
        {
            return "Set State"; 
        }
    }
}
