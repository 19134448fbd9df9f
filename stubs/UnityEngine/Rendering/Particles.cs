// Stand-in for Unity (UnityEngine): particle systems, timed by the frame loop's clock; the module structs write through to their system.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool loop = true;
        private float duration = 5f;
        private float startLifetime = 5f;
        /// <summary>
        /// The rate is held, but no particle is ever emitted or counted; IsAlive works from the
        /// play, stop and clear times alone, unlike Unity, which tracks real particles.
        /// </summary>
        private MinMaxCurve rateOverTime = new MinMaxCurve(10f);
        private bool playing;
        private float playStart = float.NegativeInfinity;
        private float emitEnd = float.NegativeInfinity;
        private float clearedAt = float.NegativeInfinity;

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                constantMax = constant;
            }

            public float constantMax { get; set; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool loop
            {
                get => system.loop;
                set => system.loop = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get => system.rateOverTime;
                set => system.rateOverTime = value;
            }
        }

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        // Emitting since Play, until Stop or (not looping) the end of its duration.
        public bool isPlaying => playing && (loop || Time.time < playStart + duration);

        private ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        private void Each(bool withChildren, System.Action<ParticleSystem> act)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                act(ps);
            }
        }

        public void Play(bool withChildren = true) => Each(withChildren, ps =>
        {
            if (!ps.isPlaying)
            {
                ps.playing = true;
                ps.playStart = Time.time;
            }
        });

        public void Stop(bool withChildren = true) => Each(withChildren, ps =>
        {
            if (ps.playing)
            {
                ps.emitEnd = ps.isPlaying ? Time.time : ps.playStart + ps.duration;
                ps.playing = false;
            }
        });

        public void Clear(bool withChildren = true) => Each(withChildren, ps => ps.clearedAt = Time.time);

        // Emitting, or holding particles emitted less than a lifetime ago and not cleared since.
        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                float now = Time.time;
                float end = ps.playing ? (ps.loop ? float.PositiveInfinity : ps.playStart + ps.duration) : ps.emitEnd;
                float last = Mathf.Min(end, now);
                if (now < end || (last > ps.clearedAt && now < last + ps.startLifetime))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
