using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood.Extensions
{
    public static class RandomE
    {
        /// <summary>
        /// Random point on edge of circle wedge.
        /// This means somewhere on the line start of the arc, end of the arc or along the arc.
        /// </summary>
        /// <param name="radAngleA"> In radians. </param>
        /// <param name="radAngleB"> In radians, must be larger then radAngleA. </param>
        /// <param name="maxDistance"> This can be negative. </param>
        /// <returns> A relative vector2. </returns>
        public static Vector2 RandomPointOnArc(float radAngleA, float radAngleB, float minDistance, float maxDistance)
        {
            Vector2 direction = new Vector2(Mathf.Cos(radAngleA), Mathf.Sin(radAngleA));
            Vector2 direction2 = new Vector2(Mathf.Cos(radAngleB), Mathf.Sin(radAngleB));
            float angle = Vector2.Angle(direction, direction2) * Mathf.Deg2Rad;
            float randAngle = UnityEngine.Random.Range(0, angle);
            randAngle += radAngleA;
            float randomDistance = UnityEngine.Random.Range(minDistance, maxDistance);
            Vector2 randomDirection = new Vector2(Mathf.Cos(randAngle), Mathf.Sin(randAngle));
            return randomDirection * randomDistance;
        }

        public static Vector3 DirectionXZ()
        {
            var viewpoint = UnityEngine.Random.insideUnitCircle.normalized;

            return new Vector3(viewpoint.x, 0, viewpoint.y);
        }

        public static T FromList<T>(List<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
