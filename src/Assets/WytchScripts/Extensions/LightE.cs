/*
 * Copies a light's settings onto another light, or blends two lights' numeric and colour settings
 * into a third.
 */
using UnityEngine;

namespace Wytchwood
{
    public static class LightE
    {
        /// <summary>
        /// Each listed property is copied one at a time from source to destination. Properties not
        /// listed here keep their current value.
        /// </summary>
        public static void CopySettings(this Light destination, Light source)
        {
            destination.type = source.type;
            destination.color = source.color;
            destination.intensity = source.intensity;
            destination.range = source.range;
            destination.spotAngle = source.spotAngle;
            destination.cookieSize = source.cookieSize;
            destination.shadows = source.shadows;
            destination.shadowResolution = source.shadowResolution;
            destination.shadowStrength = source.shadowStrength;
            destination.shadowBias = source.shadowBias;
            destination.shadowNormalBias = source.shadowNormalBias;
            destination.shadowNearPlane = source.shadowNearPlane;
            destination.cookie = source.cookie;
            destination.flare = source.flare;
            destination.renderMode = source.renderMode;
            destination.bounceIntensity = source.bounceIntensity;
            destination.colorTemperature = source.colorTemperature;
        }

        /// <summary>
        /// Only colour, intensity, range, spot angle, cookie size and shadow strength are blended.
        /// Type, shadow mode, cookie and other settings are left unchanged. Mathf.Lerp and
        /// Color.Lerp clamp t to 0–1, so t = 0.5 gives the midpoint, such as intensity 1 and 3
        /// giving 2.
        /// </summary>
        public static void Lerp(this Light destination, Light start, Light end, float t)
        {
            destination.color = Color.Lerp(start.color, end.color, t);
            destination.intensity = Mathf.Lerp(start.intensity, end.intensity, t);
            destination.range = Mathf.Lerp(start.range, end.range, t);
            destination.spotAngle = Mathf.Lerp(start.spotAngle, end.spotAngle, t);
            destination.cookieSize = Mathf.Lerp(start.cookieSize, end.cookieSize, t);
            destination.shadowStrength = Mathf.Lerp(start.shadowStrength, end.shadowStrength, t);
        }
    }
}
