// Stand-in for Unity (UnityEngine, UnityEngine.Audio): audio clips, sources (playing state timed by the frame loop's unscaled clock), listener and mixer.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private float playStart;
        private float oneShotEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float spatialBlend { get; set; }

        public float minDistance { get; set; } = 1f;

        public float maxDistance { get; set; } = 500f;

        public AudioRolloffMode rolloffMode { get; set; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        private float Duration(AudioClip c) => c == null ? 0f : c.length / Mathf.Max(Mathf.Abs(pitch), 0.0001f);

        // Between Play and Stop, until the clip's end unless looping; also while a one-shot sounds.
        public bool isPlaying
        {
            get
            {
                float now = Time.unscaledTime;
                bool main = playing && clip != null && (loop || now < playStart + Duration(clip));
                return main || now < oneShotEnd;
            }
        }

        public void Play()
        {
            playing = true;
            playStart = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = float.NegativeInfinity;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            // volumeScale is ignored and nothing is heard. The only effect is to push back the
            // time until which isPlaying reports true, using the pitch at the time of the call.
            oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + Duration(clip));
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and gives true, and GetFloat fails only for names never set. In
        /// Unity, both calls return false for a parameter that the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        /// <summary>
        /// Each group gets its own new mixer, and the property can be set here. Unity's
        /// AudioMixerGroup.audioMixer is read-only.
        /// </summary>
        public AudioMixer audioMixer { get; set; } = new AudioMixer();
    }
}
