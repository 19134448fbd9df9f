using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    // How far a 3D audio event carries (WytchAudio maps them to 10, 25, 40, 80 units).
    public enum WytchAttenuation
    {
        Small,
        Medium,
        Large,
        Huge
    }

    public enum VolumeType
    {
        All,
        Music,
        SFX
    }

    // A named sound played by WytchAudio.PostEvent: its clip (or one of several), how it plays, or a stop event for the object's loop.
    [CreateAssetMenu(menuName = "Wytchwood/Audio Event")]
    public class WytchAudioEvent : ScriptableObject
    {
        public AudioClip Clip;
        public List<AudioClip> RandomClips = new List<AudioClip>();
        public bool IsStopEvent;
        public bool Play2D;
        public bool Loop;
        public float Volume = 1f;
        public float Pitch = 1f;
        public Vector2 PitchRandom;
        public float MinNextGlobal;
        public WytchAttenuation Attenuation = WytchAttenuation.Medium;
        public List<WytchAudioEvent> AlsoPlay = new List<WytchAudioEvent>();

        public float LastPlayed { get; set; }
        public AudioClip LastPlayedClip { get; set; }

        // The clip if set, otherwise one of the random clips (not the last one played when there is a choice).
        public AudioClip GetClipOrRandom()
        {
            if (Clip != null || RandomClips == null || RandomClips.Count == 0)
            {
                return Clip;
            }
            AudioClip pick = RandomClips[Random.Range(0, RandomClips.Count)];
            if (pick == LastPlayedClip && RandomClips.Count > 1)
            {
                pick = RandomClips[(RandomClips.IndexOf(pick) + 1) % RandomClips.Count];
            }
            return pick;
        }
    }
}
