using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Wytchwood.Extensions
{
    public static class MathE
    {
        public const float PISquare = Mathf.PI * 2;

        /// <summary>
        /// 50% chance to return true
        /// </summary>
        public static bool SplitChance()
        {
            return Random.Range(0f, 1f) >= 0.5f;
        }

    public static bool RandomChance(float chance)
    {
                        chance = Mathf.Clamp01(chance);
                        float invChance = 1f - chance;
      // With chance 0.25, invChance is 0.75, so a roll of 0.75 or more returns true, about a
      // quarter of the time.
      if (Random.Range(0f, 1f) >= invChance)
          return true;
      return false;
    }

        public static bool Approximately(Vector3 a, Vector3 b)
        {
            return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
        }

        public static bool Approximately(Vector2 a, Vector2 b)
        {
            return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y);
        }

        /// <summary>
        /// Values goes between 'start' and 'end' in a cosine curve with the current time.
        /// </summary>
        public static float Oscillate(float start, float end, float frequency)
        {
            const float PISquare = Mathf.PI * 2f;
            // realtimeSinceStartup ignores timeScale, so the value keeps moving while the game is
            // paused. Frequency is in cycles per second.
            float aCos = Mathf.Cos(PISquare * frequency * Time.realtimeSinceStartup);

            // With start 0, end 10 and frequency 0.5, the value is 0 at t=0 and 10 at t=1,
            // repeating every 2 seconds.
            return start + (end - start) * 0.5f * (1f - aCos);
        }

        /// <summary>
        /// Returns true if the given vector is between the direction of two other vectors.
        /// </summary>
        /// <param name="v">A vector to evaluate</param>
        /// <param name="a">One end of the area to evaluate within</param>
        /// <param name="b">Other end of the area to evaluate within</param>
        /// <returns>True if 'v' goes between 'a' and 'b', false otherwise.</returns>
        public static bool IsInBetween(Vector2 v, Vector2 a, Vector2 b, bool acute = true)
        {
            // Rotate 90 degrees counterclockwise
            Vector2 aPerp = new Vector2(-a.y, a.x);
            Vector2 bPerp = new Vector2(-b.y, b.x);

            // With a=(1,0), b=(0,1) and v=(1,1), the dots are 1 and -1, so acute returns true.
            // Vectors lying along a or b also count as inside.
            if (acute)
                return Vector2.Dot(v, aPerp) >= 0 && Vector2.Dot(v, bPerp) <= 0;
            else
                return Vector2.Dot(v, aPerp) <= 0 && Vector2.Dot(v, bPerp) >= 0;
        }

        public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint)
        {
            //Calculate if plane and test point collide

            //arbituary outparameter
            intersection = Vector3.zero;

            float dividend = Vector3.Dot(planePoint - linePoint, planeNormal);
            // lineVec need not be normalized, because ratio scales it. A zero divisor means the
            // line is parallel to the plane.
            float divisor = Vector3.Dot(lineVec, planeNormal);
            //return false if no intersecion, true if intersection
            if (divisor != 0)
            {
                // A negative ratio puts the hit behind linePoint, since this is a full line. For
                // example, point (0,5,0), direction (0,-1,0) and the plane y=0 give ratio 5 and a
                // hit at the origin.
                float ratio = dividend / divisor;
                //also known as W
                Vector3 plToPlaneCol = lineVec * ratio;
                intersection = linePoint + plToPlaneCol;
                return true;
            }
            else
            { return false; }
        }
    }
}
