/*
 * Moves the player character toward a point. The pointer-event overload raycasts from the main
 * camera through the pointer position and passes the hit point to the Vector3 overload, which sets
 * the NavMeshAgent's destination.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Wytchwood
{
    // The other half of TerrainInteraction: sends the player character to the pointed spot on the terrain.
    public partial class TerrainInteraction
    {
        private void MoveCharacter(Vector3 target)
        {
            PlayerCharacter character = PlayerCharacter.Instance;
            if (character == null || !character.NavMeshAgent.isActiveAndEnabled)
            {
                return;
            }

            character.NavMeshAgent.SetDestination(target);
            // Clears isStopped so that an agent halted earlier resumes toward the new destination.
            character.NavMeshAgent.isStopped = false;
        }

        private void MoveCharacter(PointerEventData eventData)
        {
            Ray ray = Camera.main.ScreenPointToRay(eventData.position);
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                MoveCharacter(hit.point);
            }
        }
    }
}
