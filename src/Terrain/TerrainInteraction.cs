using UnityEngine;
using UnityEngine.EventSystems;

namespace Wytchwood
{
    public partial class TerrainInteraction : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool isInteracting;

        private void Update()
        {
            if (isInteracting)
            {
                // Perform a Raycast to detect the pointed location on the terrain
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out RaycastHit hit))
                {
                    // Move the character to the target position on the terrain
                    MoveCharacter(hit.point);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            isInteracting = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isInteracting = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            MoveCharacter(eventData);
        }
    }
}
