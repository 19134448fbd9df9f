/*
 * Goose character with a non-mixing "attack" animation and two footstep bones.
 */
using UnityEngine;
using DG.Tweening;

namespace Wytchwood
{
    public class Goose : Character
    {
		protected override void SetupAnimations() {
			base.SetupAnimations();
			AnimationController.AddNoMixingAnimation("attack");
			AnimationController.SetFootstepBone(0,0,"footstep_left");
			AnimationController.SetFootstepBone(1,0,"footstep_right");
		}
    }
}
