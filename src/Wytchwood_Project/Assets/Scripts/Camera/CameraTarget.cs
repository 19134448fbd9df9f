using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    // The point the camera looks at: follows ObjectToFollow unless paused.
    public class CameraTarget : MonoBehaviourSingleton<CameraTarget>
    {
        public GameObject ObjectToFollow;
        public bool Pause;

        private void LateUpdate()
        {
            if (!Pause && ObjectToFollow != null)
            {
                transform.position = ObjectToFollow.transform.position;
            }
        }
    }
}
