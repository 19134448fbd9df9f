/*
 * Moves a given object from its start position toward a transform read from a variable. The
 * interpolation factor advances by a fixed step on each run, not by elapsed time.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class LerpToTransformTask : ActionTask
    {
        private GameObject objToMove;
        private string transVarName;
        private float increment;
        private float t;
        private Transform destTrans;
        private Vector3 startPos;
        public LerpToTransformTask(Behavior behavior, GameObject objToMove, string transVarName, float increment = 0.05f) : base(behavior)
        {
            this.objToMove = objToMove;
            this.transVarName = transVarName;
            this.increment = increment;
        }
        
        public override void OnStart()
        {
            // The start point and the transform are captured here and t is reset, so each restart
            // lerps afresh from the object's current position.
            destTrans = behavior.GetVariable<Transform>(transVarName);
            startPos = objToMove.transform.position;
            t = 0;
            
            base.OnStart();
        }

        public override TaskState Run()
        {
            base.Run();

            Vector3 delta = objToMove.transform.position - destTrans.position;
            delta.y = 0;

            // Completion depends only on horizontal distance; on finishing, the object snaps
            // exactly onto the destination, height included.
            if (delta.magnitude < 0.1f)
            {
                objToMove.transform.position = destTrans.position;
                state = TaskState.Success;
                return state;
            }

            // With the default 0.05 step, t reaches 1 after 20 runs; destTrans.position is read on
            // each run, so a moving target is followed.
            t = Mathf.Clamp01(t + increment);

            objToMove.transform.position = Vector3.Lerp(startPos, destTrans.position, t);
            
            state = TaskState.Running;

            return state;
        }

        public override string ToString()
        {
            return "LerpToTransform";
        }
    }
}
