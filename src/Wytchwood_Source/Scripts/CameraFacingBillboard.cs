using UnityEngine;

namespace Wytchwood
{
    // Keeps the object turned the way the main camera looks.
    public class CameraFacingBillboard : MonoBehaviour
    {
        private void LateUpdate()
        {
            Camera cam = Camera.main;
            if (cam != null)
            {
                transform.rotation = cam.transform.rotation;
            }
        }
    }
}
