/*
 * Marks a position in the scene with a small red wire-sphere gizmo that also draws in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Waypoint : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, 0.1f);
    }
}
