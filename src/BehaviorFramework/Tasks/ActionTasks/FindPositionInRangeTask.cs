/*
 * Looks for a random navmesh position within Range of the owner and writes it to a vector variable
 * created during Setup.
 */
using BehaviorFramework;
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood.Behaviors
{
    public class FindPositionInRangeTask : ActionTask
    {
        public float Range;
        public int MaxAttempts;

        private string resultPosVarName;
        private int navMeshAreas;

        public FindPositionInRangeTask(Behavior behavior, string resultPosVarName, float range, int attempts = 50, int navMeshAreas = -1) : base(behavior)
        {
            this.resultPosVarName = resultPosVarName;
            // -1 means every area; other values are an area index turned into a one-bit mask, so 2
            // becomes 4.
            this.navMeshAreas = navMeshAreas == -1 ? navMeshAreas : 1 << navMeshAreas;
            this.Range = range;
            this.MaxAttempts = attempts;
        }

        public override void Setup()
        {
            base.Setup();

            behavior.CreateVariable<Vector3>(resultPosVarName, null);
        }

        public override TaskState Run()
        {
            base.Run();

            for (int i = 0; i < MaxAttempts; ++i)
            {
                Vector2 offset = UnityEngine.Random.insideUnitCircle;
                Vector3 offset3D = new Vector3(offset.x, 0, offset.y) * Range;

                // Each attempt picks a point in a disc of radius Range and searches up to Range
                // away for the navmesh; the snapped hit position is what gets stored.
                if (NavMesh.SamplePosition(behavior.Owner.transform.position + offset3D, out NavMeshHit hit, Range, this.navMeshAreas))
                {
                    behavior.SetVariable(this.resultPosVarName, hit.position);
                    
                    state = TaskState.Success;
                    return state;
                }
            }
            
            // After MaxAttempts misses the task reports Running rather than Failure, so it tries
            // again on the next run.
            state = TaskState.Running;

            return state;
        }
        
        public override string ToString()
        {
            return "FindPositionInRange"; 
        }
    }
}
