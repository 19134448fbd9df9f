/*
 * Asset of input tuning: stick deadzones, rumble strengths for five levels from Teeny to Vlambeer,
 * and a wake-up direction vector.
 */
using UnityEngine;

namespace Wytchwood
{
    public class InputSettings : ScriptableObject
    {
        public float InputDeadzone = 0.15f;
        public float MenuThumbstickDeadzone = 0.4f;

        public float TeenyRumbleMagnitude = 0.122f;
        public float SmallRumbleMagnitude = 0.225f;
        public float MediumRumbleMagnitude = 0.56f;
        public float LargeRumbleMagnitude = 0.75f;
        public float VlambeerRumbleMagnitude = 1;

        public Vector3 HalfFrontWakeupDirection = new Vector3(-0.7f, 0f, -0.7f);
    }
}
