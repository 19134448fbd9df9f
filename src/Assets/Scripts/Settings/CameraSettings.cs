/*
 * Asset of camera defaults: field of view for the normal and inspector views, default distance and
 * height, duration, magnitude and randomness for five shake strengths, an overlay fade time and a
 * screenshot camera position.
 */
using UnityEngine;

namespace Wytchwood
{
    public class CameraSettings : ScriptableObject
    {
        public float DefaultCameraFOV = 15;
        public float InspectorCameraFOV = 19;

        public float DefaultCameraDistance = 62.4f;
        public float DefaultCameraHeight = 37.3f;

        /// <summary>
        /// Shake presets grow in duration, magnitude and randomness from Teeny up to Vlambeer.
        /// </summary>
        public float TeenyShakeDuration = 0.25f;
        public float TeenyShakeMagnitude = 0.22f;
        public float TeenyShakeRandom = 15;

        public float SmallShakeDuration = 0.4f;
        public float SmallShakeMagnitude = 0.4f;
        public float SmallShakeRandom = 30;

        public float MediumShakeDuration = 0.5f;
        public float MediumShakeMagnitude = 0.6f;
        public float MediumShakeRandom = 50;

        public float LargeShakeDuration = 0.7f;
        public float LargeShakeMagnitude = 0.75f;
        public float LargeShakeRandom = 75;

        public float VlambeerShakeDuration = 0.88f;
        public float VlambeerShakeMagnitude = 1;
        public float VlambeerShakeRandom = 90;

        public float ScreenOverlayFadeTime = 0.2f;

        public Vector3 ScreenshotCameraPosition = new Vector3(0, 581, -1000);
    }
}
