/*
 * Critter character that uses a single footstep bone after the base animation setup.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Critter : Character
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.SetFootstepBone(0, 0, "footstep");
        }
    }
}
