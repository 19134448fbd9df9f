using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    // Lays a dropped item on the ground in the given direction, as far as its speed carries it in DropTime seconds.
    public class Droppable : MonoBehaviour
    {
        public float DropTime = 0.05f;

        public void Drop(Vector2 direction, Vector3 position, float speed)
        {
            Vector3 target = position + new Vector3(direction.x, 0f, direction.y) * speed * DropTime;
            if (NavMesh.SamplePosition(target, out NavMeshHit hit, 2f, NavMesh.AllAreas))
            {
                target = hit.position;
            }
            transform.position = target;
        }
    }
}
