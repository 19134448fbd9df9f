/*
 * Crab character that registers "eat" as a no-mixing animation and takes its footsteps from left
 * and right bones.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Crab : Character
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.AddNoMixingAnimation("eat");

            AnimationController.SetFootstepBone(0, 0, "footstep_left");
            AnimationController.SetFootstepBone(1, 0, "footstep_right");
        }
    }
}
