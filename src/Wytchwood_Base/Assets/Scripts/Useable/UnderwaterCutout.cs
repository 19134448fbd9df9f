/*
 * Holds a material and a rectangular area. When the object is selected in the editor it draws that
 * area as a flat wire box with a centre marker, mapping the x and y of Offset and Bounds to world
 * X and Z.
 */
using UnityEngine;

namespace Wytchwood
{
    public class UnderwaterCutout : MonoBehaviour
    {
        public Material Material;

        public Vector2 Bounds = Vector2.one;
        public Vector2 Offset;



        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube( transform.position + new Vector3( Offset.x, 0, Offset.y ), new Vector3( Bounds.x, 0, Bounds.y ) );
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere( transform.position + new Vector3( Offset.x, 0, Offset.y ), 0.025f );
        }
    }
}
