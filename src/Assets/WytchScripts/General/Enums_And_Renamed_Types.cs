/*
 * Holds a marker attribute for flag enums, serializable fog parameters, and a curve-editor
 * attribute with a display height and a default 0-to-1 range.
 */
using UnityEngine;

namespace Wytchwood
{
    public class EnumFlagsAttribute : PropertyAttribute { }

    [System.Serializable]
    public class FogSettings
    {
        public Color Color;
        public float StartDistance;
        public float Height = 1; 
        public float HeightDensity = 2;
    }

    public class LargeCurveEditorAttribute : PropertyAttribute
    {
        public float Height = 50;

        public float TimeStart = 0;
        public float ValueStart = 0;

        public float TimeEnd = 1;
        public float ValueEnd = 1;
    }
}
