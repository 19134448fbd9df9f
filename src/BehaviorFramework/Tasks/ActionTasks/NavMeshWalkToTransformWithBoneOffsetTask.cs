/*
 * Walks toward a Transform stored in a behavior variable, stopping beside it at a horizontal
 * offset taken from a Spine bone of the owner's own animation. GetPosition measures the bone's x
 * distance from the owner's position, then picks whichever side of the target, plus or minus that
 * offset, is nearer to the owner, and adds the optional fixed positionOffset. Because
 * followingTransform is set, the base class resends the destination each tick, so side and offset
 * are reevaluated as the target or bone moves. A missing target sets state to Failure, which the
 * base Run returns at once.
 */
using BehaviorFramework;
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood.Behaviors
{
    public class NavMeshWalkToTransformWithBoneOffsetTask : NavMeshWalkToPositionTask
    {
        private string transformVarName;
        private Vector3 positionOffset;
        /// <summary>
        /// Fetched once here; GetPosition assumes the owner has this component.
        /// </summary>
        private SpineAnimationController spineAnimationController;
        private string boneName;
        private Vector3 boneOffset;
        bool alignOnX;

        public NavMeshWalkToTransformWithBoneOffsetTask(Behavior behavior, float stoppingDistance, string transformVarName, string boneName, float agentSpeed = 0, bool requireCompletion = true) : base(behavior, stoppingDistance, null, agentSpeed, requireCompletion)
        {
            this.transformVarName = transformVarName;
            this.followingTransform = true;
            this.boneName = boneName;
            this.spineAnimationController = behavior.Owner.GetComponent<SpineAnimationController>();
        }

        public NavMeshWalkToTransformWithBoneOffsetTask(Behavior behavior, float stoppingDistance, string transformVarName, string boneName, Vector3 positionOffset, float agentSpeed = 0, bool requireCompletion = true) : base(behavior, stoppingDistance, null, agentSpeed, requireCompletion)
        {
            this.transformVarName = transformVarName;
            this.positionOffset = positionOffset;
            this.boneName = boneName;
            this.followingTransform = true;
            this.spineAnimationController = behavior.Owner.GetComponent<SpineAnimationController>();
        }

        protected override Vector3 GetPosition()
        {
            Transform tagetTransform = behavior.GetVariable<Transform>(transformVarName);
            Vector3 boneOffset = Vector3.zero;
            // Only x is used: a bone at x=3.5 with the owner at x=2 gives an offset of (1.5, 0,
            // 0).
            boneOffset.x = spineAnimationController.GetBonePosition(this.boneName).x - (behavior.Owner.gameObject.transform.position.x);

            // A null target fails the task; the zero vector returned is never used as a
            // destination.
            if (tagetTransform == null)
            {
                state = TaskState.Failure;
                return Vector3.zero;
            }
            else if (Vector3.Distance(behavior.Owner.transform.position, tagetTransform.position + boneOffset) < Vector3.Distance(behavior.Owner.transform.position, tagetTransform.position - boneOffset))
            {
                return tagetTransform.position + boneOffset + positionOffset;
            }
            else
            {
                // Example: owner at x=0, target at x=10, offset 1.5; the plus side at 11.5 is
                // farther than the minus side at 8.5, so 8.5 is returned.
                return tagetTransform.position - boneOffset + positionOffset;
            }

        }

        public override string ToString()
        {
            return "NavMeshWalkToTransformWithBoneOffset";
        }

    }
}
