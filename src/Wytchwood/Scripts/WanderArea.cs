/*
 * Area that picks random points on the NavMesh built by a NavMeshSurface, sampling inside the
 * bounds of the surface's source geometry.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    /// <summary>
    /// This Area uses a NavMeshSurface as defined by: https://docs.unity3d.com/Manual/class-NavMeshSurface.html
    /// </summary>
    public class WytchwoodNavMeshArea : Area
    {
        public NavMeshSurface Surface;

        public override Vector3 GetRandomPoint(Vector3? sourcePoint = null, float maxDist = float.MaxValue)
        {
            // A missing source point gives Vector3.zero without sampling.
            if (!sourcePoint.HasValue)
            {
                return Vector3.zero;
            }

            Bounds navMeshBounds = Surface.navMeshData.sourceBounds;

            // Up to 50 tries at the surface's height. Each sample must land within 0.1 units of
            // the NavMesh, and maxDist 0 turns off the distance limit.
            for (int i = 0; i < 50; i++)
            {
                NavMeshHit hit;
                var position = new Vector3(
                    Random.Range(navMeshBounds.min.x, navMeshBounds.max.x),
                    Surface.transform.position.y,
                    Random.Range(navMeshBounds.min.z, navMeshBounds.max.z));

                if (NavMesh.SamplePosition(position, out hit, 0.1f, NavMesh.AllAreas))
                {
                    if (maxDist == 0f || Vector3.Distance(hit.position, sourcePoint.Value) < maxDist)
                    {
                        return hit.position;
                    }
                }
            }

            // Vector3.zero also signals that all 50 tries failed.
            return Vector3.zero;
        }
    }
}
