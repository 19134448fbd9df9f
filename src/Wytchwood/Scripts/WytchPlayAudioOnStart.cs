/*
 * Posts the audio event named by EventName on this GameObject once, at Start.
 */
using UnityEngine;

namespace Wytchwood
{
    public class WytchPlayAudioOnStart : MonoBehaviour
    {
        public string EventName;

        private void Start()
        {
            WytchAudio.PostEvent(EventName, gameObject, false);
        }
    }
}
