using UnityEngine;

namespace Wytchwood
{
    /// <summary>
    /// Range attribute for float values.
    /// Stores values within a fixed min/max range.
    /// </summary>
    public class MinMaxSliderFloatAttribute : PropertyAttribute
    {
        public readonly float max;
        public readonly float min;
        public readonly bool showValues;


        /// <summary>
        /// Specify limits for a MinMaxSlider for float values.
        /// </summary>
        /// <param name="min">Minimum limit</param>
        /// <param name="max">Maximum limit</param>
        /// <param name="showValues">Display value fields of the limits</param>
        public MinMaxSliderFloatAttribute(float min, float max, bool showValues = false)
        {
            this.min = min;
            this.max = max;
            this.showValues = showValues;
        }
    }
}
