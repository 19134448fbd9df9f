using UnityEngine;

namespace Wytchwood
{
    // Plays its audio event when its particle effect starts.
    public class ParticleSoundEmitter : MonoBehaviour
    {
        /// <summary>
        /// Posted on this object only while the component is enabled and the object is active; an
        /// empty name posts nothing.
        /// </summary>
        public string AudioEvent;

        public void CheckToPlayAudio()
        {
            if (!string.IsNullOrEmpty(AudioEvent) && isActiveAndEnabled)
            {
                WytchAudio.PostEvent(AudioEvent, gameObject);
            }
        }
    }
}
