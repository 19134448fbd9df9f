/*
 * Chick character that, after the base animation setup, uses its root bone as footstep bone 0.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Chick : Character
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.SetFootstepBone(0, 0, "root");
        }
    }
}
