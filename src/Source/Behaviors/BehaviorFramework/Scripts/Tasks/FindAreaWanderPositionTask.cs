/*
 * Picks a wander target for the owner and stores it in the WanderPosition variable. When the named
 * area is registered with AreaManager, points come from that area; otherwise they come from a
 * local navmesh sample around the owner. Vector3.zero marks a failed pick.
 */
using BehaviorFramework;
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood.Behaviors
{
    public class FindAreaWanderPositionTask : ActionTask
    {
        private string areaName;
        private Area area;
        private float minWanderDistance;
        private float maxWanderDistance;

        public FindAreaWanderPositionTask(Behavior behavior, string areaName, float minWanderDistance, float maxWanderDistance) : base(behavior)
        {
            this.areaName = areaName;
            this.minWanderDistance = minWanderDistance;
            this.maxWanderDistance = maxWanderDistance;
        }

        public override void Setup()
        {
            if (!string.IsNullOrEmpty(areaName))
            {
                if (AreaManager.Instance.Areas.ContainsKey(areaName))
                    area = AreaManager.Instance.Areas[areaName];
            }

            // Registers WanderPosition with no value; Run fills it on success.
            behavior.CreateVariable("WanderPosition", null);
        }

        public override TaskState Run()
        {
            base.Run();

            // Up to 10 picks, each with its own random distance in [minWanderDistance,
            // maxWanderDistance]; if all fail, the task stays Running and tries again on its next
            // run.
            for (int i = 0; i < 10; i++)
            {
                float wanderDistance = UnityEngine.Random.Range(minWanderDistance, maxWanderDistance);
                Vector3 newPoint;

                if (area != null)
                {
                    newPoint = area.GetRandomPoint(behavior.Owner.transform, wanderDistance, 1f);
                }
                else
                {
                    newPoint = GetRandomPoint(behavior.Owner.transform, wanderDistance, 1f);
                }

                if (newPoint != Vector3.zero)
                {
                    behavior.SetVariable("WanderPosition", newPoint);
                    state = TaskState.Success;
                    return state;
                }
            }

            state = TaskState.Running;

            return state;
        }

        private Vector3 GetRandomPoint(Transform origin, float range, float maxDist = 1f)
        {
            for (int i = 0; i < 50; i++)
            {
                // insideUnitCircle gives offsets up to range, not exactly range, so points can
                // land closer than minWanderDistance.
                Vector2 rand = UnityEngine.Random.insideUnitCircle;

                // Example: range 4 and rand (0.5, 0) give the local offset (2, 0, 0);
                // TransformPoint then applies the owner's position, rotation and scale, so an
                // unrotated, unscaled owner at (10, 0, 10) yields (12, 0, 10).
                Vector3 dir = new Vector3(rand.x, 0, rand.y) * range;

                //rotate to face in the direction of the parent
                dir = origin.TransformPoint(dir);

                NavMeshHit hit;
                // Snaps to the nearest navmesh point on any area within maxDist; after 50 failed
                // tries the method returns zero as failure.
                if (NavMesh.SamplePosition(dir, out hit, maxDist, NavMesh.AllAreas))
                {
                    return hit.position;
                }
            }

            return Vector3.zero;
        }

        public override string ToString()
        {
            return "FindAreaWanderPosition";
        }
    }
}
