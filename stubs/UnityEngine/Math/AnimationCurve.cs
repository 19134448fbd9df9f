// Stand-in for Unity (UnityEngine): keyframed curves evaluated by Hermite interpolation over the keys' tangents.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keyframes carry no weights, so every segment is plain Hermite; the curve has no wrap modes
    /// and always clamps outside its keys.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.Fields)]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> k = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => k.ToArray();
            set
            {
                k = new List<Keyframe>(value ?? new Keyframe[0]);
                k.Sort((p, q) => p.time.CompareTo(q.time));
            }
        }

        [JsonIgnore]
        public int length => k.Count;

        public int AddKey(Keyframe key)
        {
            if (k.Exists(x => x.time == key.time))
            {
                return -1;
            }
            int i = 0;
            while (i < k.Count && k[i].time < key.time) i++;
            k.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            int n = k.Count;
            if (n == 0)
            {
                return 0f;
            }
            if (time <= k[0].time)
            {
                return k[0].value;
            }
            if (time >= k[n - 1].time)
            {
                return k[n - 1].value;
            }
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f)
            {
                return b.value;
            }
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // For equal start and end times Unity returns a one-key curve; this stub returns two
            // keys at that same time.
            float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

    }
}
