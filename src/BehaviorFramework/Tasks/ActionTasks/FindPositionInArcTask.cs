/*
 * Picks a random point in an arc around the owner, centred on a direction read from a behavior
 * variable, and stores it in a position variable if it lies on the navmesh. The arc width comes
 * from another variable in degrees, and the distance lies between minDist and maxDist.
 */
using BehaviorFramework;
using UnityEngine;
using UnityEngine.AI;
using Wytchwood.Extensions;

namespace Wytchwood.Behaviors
{
    public class FindPositionInArcTask : ActionTask
    {
        private string posVarName;
        private string dirVarName;
        private string arcAngleVarName;
        private int navMeshAreas;
        private float minDist;
        private float maxDist;
        
        public FindPositionInArcTask(Behavior behavior, string posVarName, string dirVarName, string arcAngleVarName, float minDist, float maxDist, int navMeshAreas = -1) : base(behavior)
        {
            this.posVarName = posVarName;
            this.dirVarName = dirVarName;
            this.arcAngleVarName = arcAngleVarName;
            // -1 keeps the all-areas mask; any other value is an area index turned into a one-bit
            // mask, so 3 becomes 8.
            this.navMeshAreas = navMeshAreas == -1 ? navMeshAreas : 1 << navMeshAreas;
            this.minDist = minDist;
            this.maxDist = maxDist;
        }
        
  
        public override TaskState Run()
        {
            base.Run();

            Vector3 dir = behavior.GetVariable<Vector3>(dirVarName);
            
            float arcAngle = behavior.GetVariable<float>(arcAngleVarName) * Mathf.Deg2Rad;
            // Angles are measured in the XZ plane: a direction of (0,0,1) gives π/2, and a 90° arc
            // then spans π/4 to 3π/4.
            float dirAngle = Mathf.Atan2(dir.z, dir.x);
            float arcBegin = dirAngle - arcAngle * 0.5f;
            float arcEnd = dirAngle + arcAngle * 0.5f;
            

            for (int i = 0; i < 10; ++i)
            {
                Vector2 pointInArc = RandomE.RandomPointOnArc(arcBegin, arcEnd, minDist, maxDist);


                // Up to ten samples are tried, and a point counts only when the navmesh lies
                // within 0.1 units of it; the stored position is the sampled point itself, not the
                // hit.
                if (NavMesh.SamplePosition(behavior.Owner.transform.position + new Vector3(pointInArc.x, 0, pointInArc.y), out NavMeshHit hit, 0.1f, this.navMeshAreas))
                {
                    behavior.SetVariable(posVarName, behavior.Owner.transform.position + new Vector3(pointInArc.x, 0, pointInArc.y));
                    state = TaskState.Success;
                    return state;
                }
            }

            state = TaskState.Failure;
            return state;
        }

        public override string ToString()
        {
            return "FindPositionInArcTask";
        }
    }
}
