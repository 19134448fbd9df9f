/*
 * Registers four footstep bone names for a spider after base animation setup, one per foot index 0
 * to 3, all under orientation index zero.
 */
namespace Wytchwood
{
	public class Spider : Character
	{
		protected override void SetupAnimations()
		{
			base.SetupAnimations();

			// SETUP FOOTSTEP BONES FOR WALK ANIMATIONS
			this.AnimationController.SetFootstepBone(0, 0, "footstep_frontleg_back");
			this.AnimationController.SetFootstepBone(1, 0, "footstep_frontleg_front");
			this.AnimationController.SetFootstepBone(2, 0, "footstep_rearleg_back");
			this.AnimationController.SetFootstepBone(3, 0, "footstep_rearleg_front");
		}
	}
}
