/*
 * Shows or hides a named art object from the owner's art controller when the task starts, and
 * simply succeeds when run.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class SetEnableArtObjectTask : ActionTask
    {
        private string name;
        private bool status;
        
        public SetEnableArtObjectTask(Behavior behavior, string name, bool status) : base(behavior)
        {
            this.name = name;
            this.status = status;
        }
        
        public override void OnStart()
        {
            // The owner must have an ArtControllerLink; a name with no match changes nothing.
            GameObject artObject = behavior.Owner.GetComponent<ArtControllerLink>().ArtController.GetArtObjectByName(name);

            if (artObject != null)
            {
                artObject.SetActive(status);
                // The object is also moved onto the owner, whether it is being shown or hidden.
                artObject.transform.position = behavior.Owner.transform.position;
            }
        }
        
        public override TaskState Run()
        {
            base.Run();
            
            state = TaskState.Success;
            
            return state;
        }
        
        public override string ToString()
        {
            return "SetEnableArtObject"; 
        }
    }
}
