/*
 * Scene-level audio settings. Awake sets this component as Instance, so the last one to awake
 * replaces earlier ones. Start hands its music and ambient clips and volumes to the WytchAudio
 * singleton as the next ones to play.
 */
using MBEvents;
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
    public class WytchSceneAudio : MonoBehaviour
    {
        public static WytchSceneAudio Instance { get; private set; }

        [Header("UnityAudio")] public AudioClip MusicClip;
        public AudioClip AmbientClip;
        public float MusicVolume = 1f;
        public float AmbientVolume = 1f;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            MonoBehaviourSingleton<WytchAudio>.Instance.NextMusic = MusicClip;

            // A volume of 0 is treated as unset and becomes 1, so neither track can be set silent
            // here.
            if (MusicVolume == 0)
            {
                MusicVolume = 1f;
            }

            MonoBehaviourSingleton<WytchAudio>.Instance.NextMusicVol = MusicVolume;

            MonoBehaviourSingleton<WytchAudio>.Instance.NextAmbient = AmbientClip;

            if (AmbientVolume == 0)
            {
                AmbientVolume = 1f;
            }

            MonoBehaviourSingleton<WytchAudio>.Instance.NextAmbientVol = AmbientVolume;
        }
    }
}
