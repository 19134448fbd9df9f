/*
 * Groups Waypoint children into one looping path and offers editor helpers. AddWaypoint copies the
 * Entities/Waypoint prefab from Resources and adds it as a new child at the parent's origin.
 * RemoveWaypoint deletes the last child, but only when that child is a Waypoint. When DrawPath is
 * on, gizmos link each waypoint to the next in red and close the loop from the last back to the
 * first, matching the order WaypointFollower walks.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Wytchwood
{
    public class WaypointParent : MonoBehaviour
    {
        public bool DrawPath = true;

        /// <summary>
        /// Test function for creating waypoints in edit mode.
        /// </summary>
        public void AddWaypoint()
        {
            // Logs an error on every call, so any use of this method shows up in the console
            // before the waypoint is created.
            Debug.LogError("If this is used anywhere, talk to Jordan about converting to not use resources.");

            GameObject waypointObject = Instantiate(Resources.Load("Entities/Waypoint") as GameObject);

            waypointObject.transform.parent = transform;
            waypointObject.name = "waypoint";
            // A new waypoint starts at the parent's origin and must be moved into place by hand.
            waypointObject.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Test function to delete waypoints
        /// </summary>
        public void RemoveWaypoint()
        {
            int children = transform.childCount;

            if (children > 0)
            {
                Transform lastChild = transform.GetChild(children - 1);

                // A last child that is not a Waypoint is left alone, so nothing is removed in that
                // case.
                if (lastChild.GetComponent<Waypoint>() != null)
                {
                    Object.Destroy(lastChild.gameObject);
                }
            }
        }

        private void OnDrawGizmos()
        {
            if (DrawPath)
            {
                var waypoints = transform.GetComponentsInChildren<Waypoint>();

                for (int i = 0; i < waypoints.Length; i++)
                {
                    if (waypoints[i] != null)
                    {
                        var startPoint = waypoints[i];
                        int nextIndex = i + 1;

                        // Wrapping the index draws the closing segment from the last waypoint back
                        // to the first; with a single waypoint, it draws a zero-length line.
                        if (nextIndex >= waypoints.Length)
                            nextIndex = 0;

                        var endPoint = waypoints[nextIndex];

                        Gizmos.color = Color.red;
                        Gizmos.DrawLine(startPoint.transform.position, endPoint.transform.position);
                    }
                }
            }
        }
    }
}
