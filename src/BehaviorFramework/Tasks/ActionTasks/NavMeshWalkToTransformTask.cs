/*
 * Extends the navmesh walk task so its destination follows a Transform held in a behavior
 * variable. The destination can be shifted by an offset whose sign depends on which way the
 * owner's Spine skeleton faces.
 */
using BehaviorFramework;
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood.Behaviors
{
    public class NavMeshWalkToTransformTask : NavMeshWalkToPositionTask
    {
        private string transformVarName;
        private Vector3 positionOffset;
        private SpineAnimationController spineAnimationController;
        public NavMeshWalkToTransformTask(Behavior behavior, float stoppingDistance, string transformVarName, float agentSpeed = 0, bool requireCompletion = true) : base(behavior, stoppingDistance, null, agentSpeed, requireCompletion)
        {
            this.transformVarName = transformVarName;
            this.followingTransform = true;
            // The Spine controller is fetched at construction, so the owner must already carry
            // one.
            this.spineAnimationController = behavior.Owner.GetComponent<SpineAnimationController>();
        }
        
        public NavMeshWalkToTransformTask(Behavior behavior, float stoppingDistance, string transformVarName, Vector3 positionOffset, float agentSpeed = 0, bool requireCompletion = true) : base(behavior, stoppingDistance, null, agentSpeed, requireCompletion)
        {
            this.transformVarName = transformVarName;
            this.positionOffset = positionOffset;
            this.followingTransform = true;
            this.spineAnimationController = behavior.Owner.GetComponent<SpineAnimationController>();
        }

        protected override Vector3 GetPosition()
        {
            Transform tagetTransform = behavior.GetVariable<Transform>(transformVarName);

            // A missing transform sets state to Failure and returns zero, so callers must check
            // state before using the position.
            if (tagetTransform == null)
            {
                state = TaskState.Failure;
                return Vector3.zero;
            }
            // With offset (1,0,0) and a target at x=5, a flipped skeleton aims at x=6 and an
            // unflipped one at x=4; the shorter constructor leaves the offset at zero.
            if (spineAnimationController.SkeletonAnimation.skeleton.FlipX == true)
            {
                return tagetTransform.position + positionOffset;
            }
            else
            {
                return tagetTransform.position - positionOffset;
            }

        }

        public override string ToString()
        {
            return "NavMeshWalkToTransform";
        }

    }
}
