/*
 * Plays an audio event by name on this object through WytchAudio; with an empty or null name it
 * plays nothing.
 */
using UnityEngine;

namespace Wytchwood
{
    public class TransitionSound : MonoBehaviour
    {
        public string TransitionEventName = string.Empty;

        public void PlayTransitionSound()
        {
            if (!string.IsNullOrEmpty(TransitionEventName))
            {
                WytchAudio.PostEvent(TransitionEventName, gameObject, false);
            }
        }
    }
}
