/*
 * Destroys a game object when the task starts: either one passed in directly or one read from a
 * behavior variable by name. A non-empty variable name takes priority over the direct object. Run
 * then reports success straight away.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class DestroyGameObjectTask : ActionTask
    {
        GameObject obj;
        string varName;

        public DestroyGameObjectTask(Behavior behavior, GameObject obj) : base(behavior)
        {
            this.obj = obj;
        }

        public DestroyGameObjectTask(Behavior behavior, string varName) : base(behavior)
        {
            this.varName = varName;
        }

        public override void OnStart()
        {
            base.OnStart();

            if (!string.IsNullOrEmpty(varName))
            {
                // UnityEngine.Object equality treats destroyed objects as null, so a variable
                // pointing at an already destroyed object also logs the error.
                var vn = behavior.GetVariable<UnityEngine.Object>(varName);

                if (vn == null)
                {
                    ShowError();
                    return;
                }

                // A Transform destroys its whole GameObject; values of other Object types are left
                // alone without an error.
                if (vn is Transform)
                {
                    GameObject.Destroy((vn as Transform).gameObject);
                }
                else if (vn is GameObject)
                {
                    GameObject.Destroy(vn);
                }
            }
            else
            {
                if (obj != null)
                {
                    // Object.Destroy is deferred to the end of the current frame, so the object
                    // still exists for the rest of this frame.
                    GameObject.Destroy(obj);
                }
                else
                {
                    ShowError();
                }
            }
        }

        void ShowError()
        {
            Debug.LogError("ERROR: Behavior " + behavior + " on " + behavior.Owner + " is trying to destroy an object that has already been destroyed.");
        }

        public override TaskState Run()
        {
            base.Run();

            state = TaskState.Success;

            return state;
        }

        public override string ToString()
        {
            return "DestroyGameObject";
        }
    }
}
