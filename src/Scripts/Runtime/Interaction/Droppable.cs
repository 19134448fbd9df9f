using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    // Lays a dropped item on the ground a short way from the drop point, in the given direction.
    public class Droppable : MonoBehaviour
    {
        public float DropDistance = 0.75f;

        public void Drop(Vector2 direction, Vector3 position, float speed)
        {
            Vector3 target = position + new Vector3(direction.x, 0f, direction.y) * DropDistance;
            if (NavMesh.SamplePosition(target, out NavMeshHit hit, 2f, NavMesh.AllAreas))
            {
                target = hit.position;
            }
            transform.position = target;
        }
    }
}
