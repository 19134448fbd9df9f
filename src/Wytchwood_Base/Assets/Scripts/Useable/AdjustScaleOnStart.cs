/*
 * Multiplies the x and y scale once by random factors taken between the min and max multipliers
 * and leaves z as it is. For example, a multiplier range of 0.8 to 1.2 turns an x scale of 2 into
 * a value between 1.6 and 2.4. AutoDestroy removes only this component.
 */
using UnityEngine;

namespace Wytchwood
{
    public class AdjustScaleOnStart : MonoBehaviour
    {
        public Vector2 MinMultiplier = Vector2.one;
        public Vector2 MaxMultiplier = Vector2.one;
        public bool AutoDestroy = true;

        public void Start()
        {
            transform.localScale = new Vector3( transform.localScale.x * UnityEngine.Random.Range( MinMultiplier.x, MaxMultiplier.x ),
                                                transform.localScale.y * UnityEngine.Random.Range( MinMultiplier.y, MaxMultiplier.y ),
                                                transform.localScale.z );
            if ( AutoDestroy )
            {
                Destroy( this );
            }
        }
    }
}
