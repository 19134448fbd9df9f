// Stand-in for Unity (UnityEngine): colliders as solid shapes (box, sphere, capsule) in world space, and ray hits.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    /// <summary>
    /// Carries only point, distance and collider, while Unity's RaycastHit also gives normal,
    /// transform, rigidbody and more.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

        // The shape's world-space axis-aligned box.
        public abstract Bounds bounds { get; }

        // The point of the solid shape nearest to p (p itself when inside).
        public abstract Vector3 ClosestPoint(Vector3 position);

        internal Vector3 Scale => transform.lossyScale;
        internal Vector3 WorldPoint(Vector3 local) => transform.TransformPoint(local);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = Scale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(WorldPoint(center), Vector3.one * (2f * WorldRadius));

        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = WorldPoint(center), d = p - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        private Vector3 HalfExtents
        {
            get
            {
                Vector3 h = Vector3.Scale(size, Scale) * 0.5f;
                return new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
            }
        }

        public override Bounds bounds
        {
            get
            {
                Quaternion q = transform.rotation;
                Vector3 h = HalfExtents, r = q * new Vector3(h.x, 0f, 0f), u = q * new Vector3(0f, h.y, 0f), f = q * new Vector3(0f, 0f, h.z);
                Vector3 e = new Vector3(Math.Abs(r.x) + Math.Abs(u.x) + Math.Abs(f.x), Math.Abs(r.y) + Math.Abs(u.y) + Math.Abs(f.y), Math.Abs(r.z) + Math.Abs(u.z) + Math.Abs(f.z));
                return new Bounds(WorldPoint(center), e * 2f);
            }
        }

        public override Vector3 ClosestPoint(Vector3 p)
        {
            Quaternion q = transform.rotation;
            Vector3 c = WorldPoint(center), h = HalfExtents, l = Quaternion.Inverse(q) * (p - c);
            l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return c + q * l;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        // The capsule's core segment (world) and radius.
        internal void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = Scale;
            float sa = Math.Abs(s[direction]), s1 = Math.Abs(s[(direction + 1) % 3]), s2 = Math.Abs(s[(direction + 2) % 3]);
            r = radius * Math.Max(s1, s2);
            float half = Math.Max(0f, height * sa * 0.5f - r);
            Vector3 axis = Vector3.zero;
            axis[direction] = 1f;
            Vector3 c = WorldPoint(center), d = transform.rotation * axis * half;
            a = c - d;
            b = c + d;
        }

        public override Bounds bounds
        {
            get
            {
                Shape(out Vector3 a, out Vector3 b, out float r);
                Bounds bb = new Bounds(a, Vector3.one * (2f * r));
                bb.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
                return bb;
            }
        }

        public override Vector3 ClosestPoint(Vector3 p)
        {
            Shape(out Vector3 a, out Vector3 b, out float r);
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
            Vector3 s = a + ab * t, d = p - s;
            return d.sqrMagnitude <= r * r ? p : s + d.normalized * r;
        }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public class CharacterController : CapsuleCollider
    {
        // Moves by the offset (no sweeping against other colliders).
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            // Always reports no contact, unlike Unity, whose Move returns Sides, Above or Below
            // when the controller touches something.
            return CollisionFlags.None;
        }
    }
}
