/*
 * Builds a curve whose keys swap each source key's time and value, so a key at time 0.2 with value
 * 0.8 becomes time 0.8 with value 0.2; tangents are not copied.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood.Extensions
{
    public static class AnimationCurveE
    {
        public static AnimationCurve CreateInverse(AnimationCurve source)
        {
            AnimationCurve outAnimationCurve = new AnimationCurve();

            for (int i = 0; i < source.length; i++)
            {
                Keyframe newKeyFrame = new Keyframe(source.keys[i].value, source.keys[i].time);
                outAnimationCurve.AddKey(newKeyFrame);
            }

            return outAnimationCurve;
        }
    }
}
