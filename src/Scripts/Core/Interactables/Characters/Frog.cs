/*
 * Frog character that uses its root bone for footsteps after the base animation setup.
 */
using Spine;
using UnityEngine;

namespace Wytchwood
{
    public class Frog : Character
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.SetFootstepBone(0, 0, "root");
        }
    }
}
