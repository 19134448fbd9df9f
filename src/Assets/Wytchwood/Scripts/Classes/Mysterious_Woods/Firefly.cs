/*
 * Moves an item around its area by picking a random point from the area and drifting toward it,
 * once area is set. Each frame a smoothing point lerps toward the target by LerpTime, and the body
 * moves toward that smoothing point at Speed units per second. A new target is chosen once the
 * body is within DistanceToPoint of the current one. Start plays the idle animation after a random
 * delay of 0 to 3 seconds.
 */
using DG.Tweening;
using MBEvents;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Wytchwood
{
    public class Firefly : AreaAwareItem
    {
        public Plant Plant;

        [Range(0f, 10F)]
        public float Speed;

        [Range(0f, 1F)]
        public float LerpTime;

        [Range(0f, 1F)]
        public float DistanceToPoint;

        public SpineAnimationController animationController;

        /// <summary>
        /// moveTowardsPoint starts at the world origin, so the first frames head partly toward it
        /// until the lerp catches up with the target.
        /// </summary>
        private Vector3 targetPoint, moveTowardsPoint;
        

        private bool init = false;

        private void Start()
        {
            DOVirtual.DelayedCall(Random.Range(0, 3f), () => ResetAnimation());
        }

        private void Update()
        {
            if (area != null)
            {
                if(!init)
                {
                    targetPoint = FindNewPoint();
                    init = true;
                }

                MoveTowardsPoint();

                if (CloseToPoint())
                {
                    targetPoint = FindNewPoint();
                }
            }
        }

        private void ResetAnimation()
        {
            animationController.SetRoot("idle", false);
        }

        private void MoveTowardsPoint()
        {
            moveTowardsPoint = Vector3.Lerp(moveTowardsPoint, targetPoint, LerpTime);
            float step = Speed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, moveTowardsPoint, step);
        }

        private Vector3 FindNewPoint()
        {
            return area.GetRandomPoint();
        }

        private bool CloseToPoint()
        {
            if(Vector3.Distance(transform.position, targetPoint) < DistanceToPoint)
            {
                return true;
            }

            return false;
        }
    }
}
