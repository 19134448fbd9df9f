// Stand-in for UnityDebugHelper (UnityDebugHelper): on-screen debug shapes, kept as the last one shown per object.
using System.Collections.Generic;
using UnityEngine;

namespace UnityDebugHelper
{
    public class DebugHelper
    {
        public struct ProgressBar
        {
            public float Value, Max;
            public Color Color;
            public Vector3 Position;
        }

        public struct Sphere
        {
            public float Radius;
            public Color Color;
            public Vector3 Position;
        }

        public static DebugHelper Instance { get; } = new DebugHelper();
        public readonly Dictionary<GameObject, ProgressBar> ProgressBars = new Dictionary<GameObject, ProgressBar>();
        public readonly Dictionary<GameObject, Sphere> Spheres = new Dictionary<GameObject, Sphere>();

        /// <summary>Shows value/max as a bar at position (default: the target's position).</summary>
        public void ShowProgressBar(GameObject target, float value, float max, Color color, Vector3? position = null)
        {
            ProgressBars[target] = new ProgressBar { Value = value, Max = max, Color = color, Position = position ?? target.transform.position };
        }

        public void ShowSphere(GameObject owner, float radius, Color color, Vector3 position)
        {
            Spheres[owner] = new Sphere { Radius = radius, Color = color, Position = position };
        }
    }
}
