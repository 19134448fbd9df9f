namespace Wytchwood
{
	public class Squirrel : Character
	{
		protected override void SetupAnimations()
		{
			base.SetupAnimations();

			// SETUP FOOTSTEP BONES FOR WALK ANIMATIONS
			this.AnimationController.SetFootstepBone(0, 0, "body");
		}
	}
}
