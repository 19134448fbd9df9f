/*
 * Moves a CharacterController around a closed loop of Waypoint children under WaypointParent.
 * Start gathers the waypoints and aims at the first one. FollowPath must be called every frame by
 * other code, since this class has no Update. Each call steers toward the current waypoint with
 * smoothed velocity and moves on to the next waypoint once within WaypointTargetDistance,
 * returning to the first after the last. WaypointParent draws the same loop order as red gizmo
 * lines.
 */
using UnityEngine;

namespace Wytchwood
{
    public class WaypointFollower : MonoBehaviour
    {
        [Range(0f, 5f)]
        public float Speed;
        [Range(0f, 1f)]
        public float LerpTime;
        /// <summary>
        /// Distance to the waypoint, in units and including any height difference, at which the
        /// follower moves on to the next one.
        /// </summary>
        [Range(0f, 1f)]
        public float WaypointTargetDistance;

        public WaypointParent WaypointParent;

        protected Waypoint currentWaypoint;
        private Waypoint[] waypoints;
        private CharacterController characterController;

        private Vector3 movePosition;

        private void Start()
        {
            if (WaypointParent != null)
            {
                // GetComponentsInChildren also finds nested children, in hierarchy order; this
                // order defines the loop.
                waypoints = WaypointParent.transform.GetComponentsInChildren<Waypoint>();
                currentWaypoint = waypoints[0];
            }

            characterController = GetComponent<CharacterController>();
        }

        private bool HasReachedTarget(Vector3 targetPosition)
        {
            // The argument is the offset from follower to waypoint, so its length is the distance
            // to the waypoint.
            if(targetPosition.magnitude < WaypointTargetDistance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the current waypoint's index and moves one step forward, wrapping to the start:
        /// with 3 waypoints, index 2 goes to index 0. If the current waypoint is not in the array,
        /// nothing changes.
        /// </summary>
        private void SetTargetToNext()
        {
            for (int i = 0; i < waypoints.Length; i++)
            {
                if (currentWaypoint == waypoints[i])
                {
                    int nextIndex = i + 1;

                    if (nextIndex >= waypoints.Length)
                    {
                        nextIndex = 0;
                    }

                    var next = waypoints[nextIndex];

                    if (next != null)
                    {
                        currentWaypoint = next;
                    }

                    break;
                }
            }
        }

        public void FollowPath()
        {
            if (WaypointParent == null)
            {
                return;
            }

            if (characterController != null && currentWaypoint != null)
            {
                Vector3 targetVelocity = currentWaypoint.transform.position - transform.position;
                // The desired velocity points at the waypoint at Speed units per second, however
                // far away the waypoint is.
                var curve = (targetVelocity.normalized * Speed);

                // Lerp(a, b, t) returns a + (b - a) * t, so with LerpTime 0.25, a previous
                // velocity of 0 and a desired velocity of (2, 0, 0), the new velocity is (1.5, 0,
                // 0).
                movePosition = Vector3.Lerp(curve, movePosition, LerpTime);
                // The velocity is multiplied by deltaTime so the movement speed does not depend on
                // frame rate.
                characterController.Move(movePosition * Time.deltaTime);

                if (HasReachedTarget(targetVelocity))
                {
                    SetTargetToNext();
                }
            }
        }

        /// <summary>
        /// Moves the object to the first direct child that has a Waypoint, without changing
        /// currentWaypoint or the smoothed velocity.
        /// </summary>
        public void SetPositionToFirstWaypoint()
        {
            foreach (Transform child in WaypointParent.transform)
            {
                var waypoint = child.GetComponent<Waypoint>();
                if (waypoint != null)
                {
                    transform.position = child.position;
                    break;
                }
            }
        }
    }
}
