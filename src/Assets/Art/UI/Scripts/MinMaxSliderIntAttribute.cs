using UnityEngine;

namespace Wytchwood
{
    /// <summary>
    /// Range attribute for Int values.
    /// Stores values within a fixed min/max range.
    /// </summary>
    public class MinMaxSliderIntAttribute : PropertyAttribute
    {
        public readonly int max;
        public readonly int min;
        public readonly bool showValues;


        /// <summary>
        /// Specify limits for a MinMaxSlider for int values.
        /// </summary>
        /// <param name="min">Minimum limit</param>
        /// <param name="max">Maximum limit</param>
        /// <param name="showValues">Display value fields of the limits</param>
        public MinMaxSliderIntAttribute(int min, int max, bool showValues = false)
        {
            this.min = min;
            this.max = max;
            this.showValues = showValues;
        }
    }
}
