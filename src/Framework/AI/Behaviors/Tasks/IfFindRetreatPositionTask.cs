/*
 * Conditional task that picks a reachable point on the far side of the owner from a threat
 * transform. It reads the threat from one variable and samples up to ten random points on a
 * widening arc pointing away from it. Each point is snapped to the NavMesh, and the task passes
 * with the first one that has a complete path, writing it to ToPositionVarName.
 */
using BehaviorFramework;
using UnityEngine;
using UnityEngine.AI;
using Wytchwood.Extensions;

namespace Wytchwood.Behaviors
{
    /// <summary>
    /// Finds a position the character wants to retreat to, in relation to a passed in transform position.
    /// </summary>
    public class IfFindRetreatPositionTask : ConditionalTask
    {
        public string FromTransformVarName;
        public string ToPositionVarName;
        public float MinRange;
        public float MaxRange;

        /// <summary>
        /// NavMesh path to reuse instead of creating a new one when evaluating random positions
        /// </summary>
        private NavMeshPath path;

        public IfFindRetreatPositionTask(Behavior behavior, string fromTransformVarName, string toPositionVarName,
            float minRange, float maxRange, Task trueTask, Task falseTask) : base(behavior, null, trueTask, falseTask)
        {
            FromTransformVarName = fromTransformVarName;
            ToPositionVarName = toPositionVarName;

            this.MinRange = minRange;
            this.MaxRange = maxRange;

            path = new NavMeshPath();
        }

        public override void Setup()
        {
            base.Setup();

            behavior.CreateVariable(FromTransformVarName);
            behavior.CreateVariable(ToPositionVarName);
        }

        public override void OnStart()
        {
            Vector3 otherPosition = behavior.GetVariable<Transform>(FromTransformVarName).position;

            Vector3 relative = behavior.Owner.transform.position - otherPosition;
            // Angle in radians of the threat-to-owner direction in the XZ plane, so the arc faces
            // away from the threat.
            float curDirAngle = Mathf.Atan2(relative.z, relative.x);

            for (int i = 0; i < 10; i++)
            {
                // The half-width of the arc grows 0.1 rad per attempt: 0.5 rad on the first try
                // and 1.4 rad on the tenth, which covers 2.8 rad in total.
                float spread = .5f + (i * 0.1f);
                Vector2 evalDist = RandomE.RandomPointOnArc(curDirAngle - spread,
                    curDirAngle + spread, MinRange, MaxRange);
                Vector3 offsetPos = behavior.Owner.transform.position + new Vector3(evalDist.x, 0, evalDist.y);

                NavMeshHit hit;
                // Snaps to the nearest NavMesh point within 5 units over all areas; a miss uses up
                // an attempt.
                if (NavMesh.SamplePosition(offsetPos, out hit, 5, -1))
                {
                    // The path is measured from the threat position to the candidate, and only a
                    // complete path accepts it.
                    NavMesh.CalculatePath(otherPosition, hit.position, -1, path);
                    if (path.status == NavMeshPathStatus.PathComplete)
                    {
                        behavior.SetVariable(ToPositionVarName, hit.position);
                        conditionResult = true;
                        return;
                    }
                }
            }
        }
    }
}
