// Stand-in for Unity (UnityEngine): Time, advanced by UnityHost.RunFrame in fixed steps of 1/60 s so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// The default here is 1/60 s, while Unity's default fixed timestep is 0.02 s.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = FrameStep;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameStep;
            unscaledTime += FrameStep;
            realtimeSinceStartup += FrameStep;
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
        }

        internal static void ResetAll()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            fixedDeltaTime = FrameStep;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
