/*
 * Action task that, whenever run, resets every task of its behavior through ResetAllTasks and
 * returns its current state.
 */
using BehaviorFramework;

namespace Wytchwood.Behaviors
{
  public class RestartBehaviorTask : ActionTask
  {
    public RestartBehaviorTask(Behavior behavior) : base(behavior)
    {
    }

    public override TaskState Run()
    {
      base.Run();

      behavior.ResetAllTasks();
			
            return state;
    }


    public override string ToString()
    {
      return "RestartBehavior";
    }

    
  }
}
