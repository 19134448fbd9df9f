 /*
  * Simulates a brush hanging on a rope as two points in this object's local XY plane: a start
  * anchor where rope and brush meet, and a tail anchor at the brush's far end, both tied to a
  * fixed end anchor. AddForce queues gravity, wind from WeatherManager and horizontal pushes from
  * characters in the trigger. FixedUpdate sums and empties those queues, advances both points by
  * damped Verlet integration, keeps the tail at its rest distance from the start, and pulls the
  * start back when it is stretched past its rest length. Update then lays the rope quad from start
  * to end and turns the brush quad toward the tail.
  */
 using DG.Tweening;
using MBEvents;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Wytchwood;
using Random = UnityEngine.Random;

namespace Wytchwood
{
    public class HangingBrush : MonoBehaviour
    {
        public HangingBrushRope RopePrefab;
        public Transform QuadParent;

        public SphereCollider Collider;

        /// <summary>
        /// In local space and turned into world points with TransformPoint; nothing writes
        /// RopeEndAnchor, so it stays the fixed hanging point.
        /// </summary>
        [HideInInspector]public Vector3 RopeStartAnchor = new Vector3(0, -1, 0);
        [HideInInspector]public Vector3 RopeEndAnchor = new Vector3(0, 0, 0);
        [HideInInspector] public Vector3 RopeTailAnchor = new Vector3(0, 0, 0);
        public Vector3 Gravity = new Vector3(0, -9.8f, 0);
        [Range(0, 1)]
        public float Damping = 0.001f;
        /// <summary>
        /// Each physics step removes 1 - Spring of the overstretch past restLength, e.g. 80% of it
        /// for 0.2.
        /// </summary>
        [Range(0, 1)]
        public float Spring = 0.2f;
        [Range(-50, 50)]
        public float WindStrength = 5;
        [Range(0, 500)]
        public float CollisionStrength = 200;
        
        private HangingBrushRope rope;

        /// <summary>
        /// Both are measured once in Awake from the serialized anchors, and the defaults give 1 for
        /// each; tailRestLength is a divisor, so the start and tail anchors must not coincide.
        /// </summary>
        private float restLength;
        private float tailRestLength;

        /// <summary>
        /// Verlet state, where the implied velocity is the current position minus the previous one;
        /// Awake sets these equal to the current anchors, so the brush starts at rest.
        /// </summary>
        private Vector3 prevStartAnchor;
        private Vector3 prevTailAnchor;

        private Vector3 quadOffset;

        List<Vector3> startAnchorForces = new List<Vector3>();
        List<Vector3> tailAnchorForces = new List<Vector3>();

        /// <summary>
        /// Cleared after each FixedUpdate, so a character pushes only in the physics step after its
        /// enter event.
        /// </summary>
        private List<Collider> triggerColliders = new List<Collider>();

        private void Awake()
        {
            restLength = Vector3.Distance(RopeStartAnchor, RopeEndAnchor);
            tailRestLength = Vector3.Distance(RopeStartAnchor, RopeTailAnchor);

            prevStartAnchor = RopeStartAnchor;
            prevTailAnchor = RopeTailAnchor;

            quadOffset = QuadParent.transform.localPosition - RopeStartAnchor;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(transform.TransformPoint(RopeStartAnchor), 0.05f);

            Gizmos.color = Color.green;
            Gizmos.DrawSphere(transform.TransformPoint(RopeEndAnchor), 0.05f);

            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(transform.TransformPoint(RopeTailAnchor), 0.05f);
        }

        public void Update()
        {
            UpdateRopeQuad();
            UpdateBrushQuad();
        }

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            float restDistance = 1 - Spring;

            //forces
            Vector3 startForce = new Vector3();
            Vector3 tailForce = new Vector3();
            // Stepping i back rechecks the element that shifted into slot i after a removal.
            for (int i = 0; i < triggerColliders.Count; i++)
            {
                if (!triggerColliders[i])
                {
                    triggerColliders.RemoveAt(i);
                    i--;
                }
            }
            AddForce(Gravity);
            Vector3 wind = WeatherManager.Instance.GetWindForce(transform.position) * WindStrength;
            AddForce(wind);
            foreach (Collider collider in triggerColliders)
            {
                // Pushes come only from within the brush sphere's radius plus 2 of its center,
                // e.g. within 2.5 for a radius of 0.5.
                float distance = Vector3.Distance(collider.transform.position, Collider.transform.position);
                float colliderDistance = Collider.radius + 2;
                if (distance < colliderDistance)
                {
                    // The direction is normalized before y is zeroed, so a height difference
                    // weakens the push: (0.6, 0.8, 0) gives 120 of a strength of 200. Only the
                    // tail receives it.
                    Vector3 dir = transform.TransformPoint(RopeTailAnchor) - collider.transform.position;
                    dir.Normalize();
                    dir.y = 0;
                    AddForce(dir * CollisionStrength, false);
                }
            }
            triggerColliders.Clear();
            for (int i = 0; i < startAnchorForces.Count; i++)
            {
                startForce += startAnchorForces[i];
            }
            startAnchorForces.Clear();
            for (int i = 0; i < tailAnchorForces.Count; i++)
            {
                tailForce += tailAnchorForces[i];
            }
            tailAnchorForces.Clear();

            // Forces act as accelerations and become displacements through dt squared: 9.8 at a
            // 0.02 step gives 0.00392 per step.
            startForce *= dt * dt;
            startForce.z = 0;
            tailForce *= dt * dt;
            tailForce.z = 0;

            float df = 1.0f - Mathf.Clamp01(Damping);

            //start anchor
            {
                Vector3 dist = RopeStartAnchor - prevStartAnchor;
                Vector3 pos = RopeStartAnchor + dist * df + startForce;
                pos.z = 0;
                prevStartAnchor = RopeStartAnchor;
                RopeStartAnchor = pos;
            }

            //tail anchor
            {
                // The tail gets gravity once more, applied to its position before its motion is
                // measured.
                RopeTailAnchor += Gravity * dt * dt;
                Vector3 dist = RopeTailAnchor - prevTailAnchor;
                Vector3 pos = RopeTailAnchor + dist * df + tailForce;
                pos.z = 0;
                prevTailAnchor = RopeTailAnchor;
                RopeTailAnchor = pos;

                //rope
                Vector3 diff = RopeTailAnchor - RopeStartAnchor;
                // Moves each end by half the relative error: a rest of 1 and a length of 1.2 move
                // each end 0.12, which leaves 0.96.
                float diffLength = diff.magnitude;
                float firstDiffMag = (diffLength - tailRestLength) / tailRestLength;
                RopeTailAnchor -= diff * firstDiffMag * 0.5f;
                RopeStartAnchor += diff * firstDiffMag * 0.5f;

                RopeTailAnchor.z = 0;
            }

            //constraint
            Vector3 dif = RopeStartAnchor - RopeEndAnchor;
            // One-sided constraint: only a start anchor past restLength is pulled back, and only
            // the start moves. A rest of 1, a length of 1.5 and a Spring of 0.2 move it 0.4, which
            // leaves 1.1.
            float length = dif.magnitude;
            float diffMag = (length - restLength) / length;

            if (diffMag > 0)
            {
                RopeStartAnchor -= dif * diffMag * restDistance;
                RopeStartAnchor.z = 0;
            }
        }

        /// <summary>
        /// Only objects with a Character are recorded, once per enter event.
        /// </summary>
        public void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.GetComponent<Character>())
            {
                triggerColliders.Add(other);
            }
        }

        public void OnTriggerExit(Collider other)
        {
            triggerColliders.Remove(other);
        }

        /// <summary>
        /// Reuses a child rope or instantiates RopePrefab under this object the first time. It then
        /// places the rope at the start anchor with its local +y toward the end anchor and
        /// stretches the quad over that span.
        /// </summary>
        public void UpdateRopeQuad()
        {
            if (!rope)
            {
                rope = GetComponentInChildren<HangingBrushRope>();
            }
            if (!rope)
            {
                rope = Instantiate(RopePrefab);
                rope.transform.parent = transform;
            }
            Vector3 delta = RopeStartAnchor - RopeEndAnchor;
            delta.z = 0;

            rope.transform.position = transform.TransformPoint(RopeStartAnchor);
            float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
            rope.transform.localRotation = Quaternion.Euler(0, 0, angle + 90);

            float length = delta.magnitude;
            rope.Quad.transform.localScale = new Vector3(rope.Quad.transform.localScale.x, length, rope.Quad.transform.localScale.z);
            rope.Quad.transform.localPosition = new Vector3(rope.Quad.transform.localPosition.x, length * 0.5f, rope.Quad.transform.localPosition.z);

            // Tiling by the length over the prefab quad's height keeps the texture's scale as the
            // rope stretches; this runs only while playing.
            if (Application.isPlaying)
            {
                rope.MeshRenderer.material.mainTextureScale = new Vector2(1, length / RopePrefab.Quad.localScale.y);
            }
        }

        /// <summary>
        /// Offset by -0.01 in z from the rope; when rotate is true, the brush's local -y is turned
        /// toward the tail anchor.
        /// </summary>
        public void UpdateBrushQuad(bool rotate = true)
        {
            QuadParent.transform.position = transform.TransformPoint(RopeStartAnchor) + new Vector3(0, 0, -0.01f);

            if (rotate)
            {
                Vector3 delta = RopeTailAnchor - RopeStartAnchor;

                float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
                QuadParent.localRotation = Quaternion.Euler(0, 0, angle + 90);
            }
        }

        /// <summary>
        /// Negates x when this object is mirrored by a negative x scale, because the anchors are
        /// local. z is dropped, and the force waits in its queue until the next FixedUpdate.
        /// </summary>
        public void AddForce(Vector3 force, bool addToStartAnchor = true, bool addToTailAnchor = true)
        {
            if(transform.localScale.x < 0)
            {
                force.x = -force.x;
            }
            force.z = 0;
            if (addToStartAnchor)
            {
                startAnchorForces.Add(force);
            }
            if (addToTailAnchor)
            {
                tailAnchorForces.Add(force);
            }
        }
    }
}
