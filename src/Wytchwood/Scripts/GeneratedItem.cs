using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    /// <summary>
    /// This component is attached by Item Generator Area to any items that are generated.
    /// It prevents items from being spawned in until they are out of sight of the player
    /// </summary>
    public class GeneratedItem : MonoBehaviour
    {
        private Vector3 originalItemPosition = Vector3.zero;
        private Vector3 areaScale = Vector3.zero;
        private Vector3 areaPosition = Vector3.zero;

        private void OnEnable()
        {
            // set it off screen
            originalItemPosition = gameObject.transform.position;
            gameObject.transform.position = new Vector3(originalItemPosition.x, originalItemPosition.y+100f, originalItemPosition.z);
        }

        private void Update()
        {

            if (IsPlayerFarEnoughAway())
            {
                PlaceObjectAndDisableComponent();
            }
        }

        private bool IsPlayerFarEnoughAway()
        {
            //Get Camera
            var camera = MonoBehaviourSingleton<WytchCamera>.Instance.CameraComponent;

            //Check Visability
            var viewPortPoint = camera.WorldToViewportPoint(originalItemPosition);
            var isVisible = (viewPortPoint.x >= -0.1f && viewPortPoint.x <= 1.1f) && (viewPortPoint.y >= -0.1f && viewPortPoint.y <= 1.1f) &&
                            (viewPortPoint.z > 0);

            return !isVisible;
        }

        private void PlaceObjectAndDisableComponent()
        {
            transform.position = originalItemPosition;
            Destroy(this);
        }

        public void SetAssociatedAreaInfo(GameObject area)
        {
            areaScale = area.transform.localScale;
            areaPosition = area.transform.position;
        }
    }
}
