// Stand-in for Unity (UnityEngine.AI): navigation over a plain model of the NavMesh. Everywhere is "Walkable" (area 0)
// except the regions the host marks with NavMesh.SetArea or NavMeshSurfaces of another area; paths are straight lines;
// agents walk them each physics step.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // The area table: Unity's built-in areas, then the game's own area names as its code names them.
        private static readonly string[] areaNames = { "Walkable", "Not Walkable", "Jump", "Water" };

        // Host-facing: regions of the mesh that belong to another area than Walkable (later regions win).
        private static readonly List<(Bounds region, int area)> regions = new List<(Bounds, int)>();

        public static void SetArea(Bounds region, int area) => regions.Add((region, area));
        public static void ClearAreas() => regions.Clear();

        public static int GetAreaFromName(string areaName) => Array.IndexOf(areaNames, areaName);

        // The SetArea regions, then the enabled NavMeshSurfaces of another default area than Walkable (their sourceBounds
        // placed at their transform); the last one holding a point gives its area.
        private static List<(Bounds region, int area)> Regions()
        {
            List<(Bounds, int)> all = new List<(Bounds, int)>(regions);
            foreach (NavMeshSurface s in Object.FindObjectsOfType<NavMeshSurface>())
            {
                if (s.enabled && s.defaultArea != 0 && s.navMeshData != null)
                {
                    Bounds b = s.navMeshData.sourceBounds;
                    all.Add((new Bounds(b.center + s.transform.position, b.size), s.defaultArea));
                }
            }
            return all;
        }

        internal static int AreaAt(Vector3 p, List<(Bounds region, int area)> all = null)
        {
            all ??= Regions();
            for (int i = all.Count - 1; i >= 0; i--)
            {
                if (all[i].region.Contains(p))
                {
                    return all[i].area;
                }
            }
            return 0;
        }

        internal static bool Allowed(int area, int areaMask) => area != 1 && (areaMask & (1 << area)) != 0;

        // The point itself when its area is in the mask, else the nearest allowed point within maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, distance = float.PositiveInfinity };
            List<Vector3> options = new List<Vector3> { sourcePosition };
            List<(Bounds region, int area)> all = Regions();
            foreach ((Bounds region, int _) in all)
            {
                Vector3 c = region.ClosestPoint(sourcePosition);
                options.Add(c);
                if (c == sourcePosition)
                {
                    // Just outside the region's nearest side.
                    Vector3 d = sourcePosition - region.center, e = region.extents, o = sourcePosition;
                    int axis = 0;
                    float best = float.PositiveInfinity;
                    for (int i = 0; i < 3; i++)
                    {
                        float gap = e[i] - Math.Abs(d[i]);
                        if (gap < best)
                        {
                            best = gap;
                            axis = i;
                        }
                    }
                    o[axis] = region.center[axis] + (d[axis] >= 0f ? 1f : -1f) * (e[axis] + 0.001f);
                    options.Add(o);
                }
            }
            foreach (Vector3 p in options)
            {
                float dist = Vector3.Distance(p, sourcePosition);
                int area = AreaAt(p, all);
                if (dist <= maxDistance && dist < hit.distance && Allowed(area, areaMask))
                {
                    hit = new NavMeshHit { position = p, distance = dist, mask = 1 << area, hit = true };
                }
            }
            if (!hit.hit)
            {
                hit = new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity), distance = float.PositiveInfinity };
            }
            return hit.hit;
        }

        // A straight path between the two points when both lie on the mesh.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            bool ok = Allowed(AreaAt(sourcePosition), areaMask) && Allowed(AreaAt(targetPosition), areaMask);
            path.corners = ok ? new[] { sourcePosition, targetPosition } : new Vector3[0];
            path.status = ok ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            return ok;
        }

        // The nearest side of the region holding the point; the open Walkable mesh has no edge.
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity), distance = float.PositiveInfinity };
            List<(Bounds region, int area)> all = Regions();
            for (int r = all.Count - 1; r >= 0; r--)
            {
                (Bounds region, int area) = all[r];
                if (!region.Contains(sourcePosition))
                {
                    continue;
                }
                if (!Allowed(area, areaMask))
                {
                    return false;
                }
                Vector3 d = sourcePosition - region.center, e = region.extents;
                for (int i = 0; i < 3; i += 2)
                {
                    float gap = e[i] - Math.Abs(d[i]);
                    if (gap < hit.distance)
                    {
                        Vector3 p = sourcePosition;
                        p[i] = region.center[i] + Math.Sign(d[i] == 0f ? 1f : d[i]) * e[i];
                        hit = new NavMeshHit { position = p, distance = gap, mask = 1 << area, hit = true };
                    }
                }
                return true;
            }
            return false;
        }
    }

    public class NavMeshData : Object
    {
        /// <summary>
        /// A plain settable field here, while in Unity sourceBounds is read-only and fixed when the
        /// mesh is built.
        /// </summary>
        public Bounds sourceBounds;
    }

    // Stand-in for the NavMeshComponents package's surface: the mesh it built (navMeshData) and its area.
    public class NavMeshSurface : MonoBehaviour
    {
        public NavMeshData navMeshData;
        public int defaultArea;
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; set; }
        /// <summary>
        /// Always false, because SetDestination and SetPath take effect at once; in Unity it stays
        /// true while a path is still being computed.
        /// </summary>
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled && NavMesh.Allowed(NavMesh.AreaAt(transform.position), NavMesh.AllAreas);

        private List<Vector3> corners = new List<Vector3>();
        private Vector3 dest;

        public bool hasPath => corners.Count > 0;

        public Vector3 destination
        {
            get => hasPath ? corners[corners.Count - 1] : dest;
            set => SetDestination(value);
        }

        public float remainingDistance
        {
            get
            {
                float d = 0f;
                Vector3 from = transform.position;
                foreach (Vector3 c in corners)
                {
                    d += Vector3.Distance(from, c);
                    from = c;
                }
                return d;
            }
        }

        // Fails, as CalculatePath does, when the agent or the target stands outside the agent's areas (all areas but Not Walkable).
        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh || !NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, new NavMeshPath()))
            {
                return false;
            }
            dest = target;
            corners = new List<Vector3> { target };
            return true;
        }

        public bool SetPath(NavMeshPath p)
        {
            if (p == null || p.corners.Length == 0 || !isOnNavMesh)
            {
                ResetPath();
                return false;
            }
            corners = new List<Vector3>(p.corners);
            if (corners.Count > 1)
            {
                corners.RemoveAt(0);
            }
            dest = corners[corners.Count - 1];
            return true;
        }

        public void ResetPath() => corners.Clear();

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            velocity = Vector3.zero;
            // Always succeeds and puts the agent at the exact point, on the mesh or not; Unity's
            // Warp can fail and return false when the point is not near the NavMesh.
            return true;
        }

        // One physics step: walk the path at speed (stopping within stoppingDistance; isStopped halts it), or coast on a set velocity.
        internal void Step(float dt)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            Vector3 pos = transform.position, move;
            if (hasPath)
            {
                while (corners.Count > 1 && (corners[0] - pos).sqrMagnitude < 1e-6f)
                {
                    corners.RemoveAt(0);
                }
                Vector3 toCorner = corners[0] - pos;
                float remaining = remainingDistance;
                if (remaining < 1e-3f)
                {
                    ResetPath();
                    velocity = Vector3.zero;
                    return;
                }
                if (isStopped || remaining <= stoppingDistance)
                {
                    velocity = Vector3.zero;
                    return;
                }
                // The agent moves at full speed from its first step, and acceleration only slows a
                // coasting agent; Unity's agent speeds up by acceleration towards speed and slows
                // down near the end of its path.
                float step = Math.Min(speed * dt, Math.Min(toCorner.magnitude, remaining - stoppingDistance));
                move = toCorner.normalized * step;
                velocity = move / dt;
            }
            else
            {
                move = velocity * dt;
                velocity = Vector3.MoveTowards(velocity, Vector3.zero, acceleration * dt);
            }
            if (!updatePosition)
            {
                return;
            }
            transform.position = pos + move;
            Vector3 flat = new Vector3(move.x, 0f, move.z);
            if (updateRotation && flat.sqrMagnitude > 1e-10f)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
            }
        }
    }
}
