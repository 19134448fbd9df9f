/*
 * Each frame, sets x to the point Strength of the way from the start x to the camera's x; y and z
 * stay at their start values. For example, start 0, camera 10 and Strength 0.3 give x = 3.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class ParallaxEffect : MonoBehaviour
    {
        private Vector3 startPos;

        [Tooltip("Strength of the effect (1 is full effect, 0 is no effect)"), Range(0, 1)]
        public float Strength=1;

        void Start()
        {
            startPos = transform.position;
        }

        // Update is called once per frame
        void Update()
        {
            Vector3 newPos = startPos;
            newPos.x = Mathf.Lerp(startPos.x, WytchCamera.Instance.transform.position.x, Strength);
            transform.position = newPos;
        }
    }
}
