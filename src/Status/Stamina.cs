/*
 * Keeps a stamina value within 0 and MaxStamina, refilled to full whenever the component is
 * enabled.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Stamina : MonoBehaviour
    {
        /// <summary>
        /// Fraction of full, e.g. 25 of 100 gives 0.25.
        /// </summary>
        public float Percent => Current / MaxStamina;
        public float Current;
        public float MaxStamina = 100;

        private void OnEnable()
        {
            Current = MaxStamina;
        }

        public void Lower(float amount)
        {
            Current = Mathf.Max(0, Current - amount);
        }

        public void Raise(float amount)
        {
            Current = Mathf.Min(MaxStamina, Current + amount);
        }
    }
}
