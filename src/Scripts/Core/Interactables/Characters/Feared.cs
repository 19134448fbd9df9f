/*
 * Timed fear marker that keeps its source, counts TimeLeft down each frame and removes itself once
 * TimeLeft reaches zero.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Feared : MonoBehaviour
    {
        public float TimeLeft;
        public GameObject FearSource;

        private void Update()
        {
            TimeLeft -= Time.deltaTime;
            if(TimeLeft <= 0f)
                Destroy(this);
        }
    }
}
