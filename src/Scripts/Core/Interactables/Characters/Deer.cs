/*
 * Four-legged deer character that, after the base animation setup, assigns footstep indices 0 to 3
 * to its front and rear leg bones.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Deer : Character
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.SetFootstepBone(0, 0, "footstep_frontleg_back");
            AnimationController.SetFootstepBone(1, 0, "footstep_frontleg_front");
            AnimationController.SetFootstepBone(2, 0, "footstep_rearleg_back");
            AnimationController.SetFootstepBone(3, 0, "footstep_rearleg_front");
        }
    }
}
