/*
 * Draws a blue wire rectangle in the editor that follows this object's position, rotation and
 * scale. The box has zero depth, so it shows as a flat unit quad.
 */
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
	public class SkyboxMask : MonoBehaviour
	{
	    void OnDrawGizmos()
	    {
	        Gizmos.color = Color.blue;
	        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
	        Gizmos.DrawWireCube(Vector3.zero, new Vector3(1, 1, 0));
	    }
	}
}
