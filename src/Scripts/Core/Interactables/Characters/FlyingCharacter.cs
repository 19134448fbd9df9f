/*
 * When containsWingTrack is set, keeps the wing_track secondary animation running: at
 * WalkAnimationSpeed while the character is awake, and frozen at time scale zero while asleep.
 */
using UnityEngine;

namespace Wytchwood
{
    public class FlyingCharacter : Character
    {
        [Header("Flying Character")]
        public bool containsWingTrack;

        protected override void UpdateSecondaryAnimation()
        {
            base.UpdateSecondaryAnimation();

            if (!containsWingTrack)
                return;

            if(!IsSleeping)
            {
                // If the wing track is not current yet, it is set first, and its time scale is
                // adjusted on a later frame.
                if(AnimationController.CurrentSecondary == "wing_track")
                {
                    AnimationController.GetTrack(AnimationType.Secondary).TimeScale = CharacterProperties.WalkAnimationSpeed;
                }
                else
                {
                    AnimationController.SetSecondary("wing_track");
                }
            }
            else
            {
                if (AnimationController.CurrentSecondary == "wing_track")
                {
                    // While asleep, the wings hold their pose instead of switching to another
                    // animation.
                    AnimationController.GetTrack(AnimationType.Secondary).TimeScale = 0f;
                }
                else
                {
                    AnimationController.SetSecondary("wing_track");
                }
            }
        }
    }
}
