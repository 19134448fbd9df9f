/*
 * Scales a bar's first child horizontally to stat divided by threshold.
 */
using UnityEngine;

namespace Wytchwood
{
    public class StatBar : MonoBehaviour
    {
        private RectTransform fill;

        void Awake()
        {
            // The fill must be the first child.
            fill = transform.GetChild(0).GetComponent<RectTransform>();
        }

        public void UpdateFill(float stat, float threshold)
        {
            var fillPercent = 0f;

            // % of stat over the threshold
            if (stat > 0)
            {
                // Stat 5 with threshold 10 gives 0.5; a zero or negative stat leaves 0.
                fillPercent = stat / threshold;
            }

            fill.localScale = new Vector3(fillPercent, 1f, 1f);
        }
    }
}
