// Stand-in for Unity (UnityEngine): physics queries tested geometrically against the colliders, and the per-frame step
// (rigidbodies, NavMesh agents, trigger messages).
using System;
using System.Collections.Generic;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction qti)
        {
            bool triggers = qti == QueryTriggerInteraction.Collide || (qti == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger))
                {
                    yield return c;
                }
            }
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> r = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    r.Add(c);
                }
            }
            return r.ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(OverlapSphere(position, radius, layerMask, queryTriggerInteraction), results);
        }

        private static int Fill<T>(T[] found, T[] results)
        {
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }

        // Sphere tracing: steps along the ray by the gap to the shape until within radius (exact for convex shapes).
        internal static bool Cast(Collider c, Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            direction = direction.normalized;
            if (direction == Vector3.zero)
            {
                return false;
            }
            float t = 0f;
            // Gives up after 512 steps, so a ray that grazes a shape over a long way can miss
            // where Unity would report a hit.
            for (int i = 0; i < 512; i++)
            {
                Vector3 p = origin + direction * t, q = c.ClosestPoint(p);
                float gap = (p - q).magnitude - radius;
                if (gap <= 1e-4f)
                {
                    hit = new RaycastHit { collider = c, distance = t, point = t == 0f ? (radius > 0f ? Vector3.zero : origin) : q };
                    return true;
                }
                t += gap;
                if (t > maxDistance)
                {
                    return false;
                }
            }
            return false;
        }

        private static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction qti, bool fromInside)
        {
            List<RaycastHit> r = new List<RaycastHit>();
            foreach (Collider c in Candidates(layerMask, qti))
            {
                if (Cast(c, origin, direction, radius, maxDistance, out RaycastHit h) && (fromInside || h.distance > 0f))
                {
                    r.Add(h);
                }
            }
            // Hits come nearest first; Unity gives no order for RaycastAll and its NonAlloc
            // queries, though its Raycast also returns the closest hit.
            r.Sort((a, b) => a.distance.CompareTo(b.distance));
            return r.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastAll(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false);
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction), results);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] all = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = all.Length > 0 ? all[0] : default;
            return all.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastAll(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, true);
        }

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction), results);
        }

        // Two convex solids overlap when alternating projections between them meet.
        internal static bool Overlap(Collider a, Collider b)
        {
            if (!a.bounds.Intersects(b.bounds))
            {
                return false;
            }
            Vector3 p = a.bounds.center, q = b.ClosestPoint(p);
            for (int i = 0; i < 64; i++)
            {
                p = a.ClosestPoint(q);
                Vector3 nq = b.ClosestPoint(p);
                if ((nq - p).sqrMagnitude < 1e-8f)
                {
                    return true;
                }
                if ((nq - q).sqrMagnitude < 1e-12f)
                {
                    return false;
                }
                q = nq;
            }
            return (q - p).sqrMagnitude < 1e-4f;
        }

        // One frame of physics, called by UnityHost.RunFrame.
        internal static void Step(float dt)
        {
            if (dt > 0f)
            {
                foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                {
                    rb.Integrate(dt);
                }
                foreach (NavMeshAgent agent in Object.FindObjectsOfType<NavMeshAgent>())
                {
                    agent.Step(dt);
                }
            }
            Triggers();
        }

        private static void Triggers()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.Live)
                {
                    live.Add(c);
                }
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Pairs without a trigger are skipped, so no OnCollisionEnter, Stay or Exit
                    // message is ever sent; Unity sends these for solid colliders touching where a
                    // rigidbody is involved.
                    if (!(a.isTrigger || b.isTrigger))
                    {
                        continue;
                    }
                    Rigidbody ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
                    bool bodied = ra != null || rbb != null || a is CharacterController || b is CharacterController;
                    if (bodied && ra != rbb && Overlap(a, b))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((Collider a, Collider b) in now)
            {
                string m = touching.Contains((a, b)) || touching.Contains((b, a)) ? "OnTriggerStay" : "OnTriggerEnter";
                Send(a, b, m);
                Send(b, a, m);
            }
            foreach ((Collider a, Collider b) in touching)
            {
                if (!now.Contains((a, b)) && !now.Contains((b, a)) && a.Live && b.Live)
                {
                    Send(a, b, "OnTriggerExit");
                    Send(b, a, "OnTriggerExit");
                }
            }
            touching = now;
        }

        // To the collider's GameObject, and to its rigidbody's GameObject when that is another (a parent).
        private static void Send(Collider to, Collider other, string message)
        {
            if (to == null || other == null)
            {
                return;
            }
            to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject)
            {
                rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
