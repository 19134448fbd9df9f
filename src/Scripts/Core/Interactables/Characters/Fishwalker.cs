using UnityEngine;

namespace Wytchwood
{
    public class Fishwalker : Character
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.SetFootstepBone(0, 0, "footstep_left");
            AnimationController.SetFootstepBone(1, 0, "footstep_right");
        }
    }
}
