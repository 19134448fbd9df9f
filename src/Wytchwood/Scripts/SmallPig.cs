/*
 * Adds left and right footstep bones to MarketPig's animation setup.
 */
using Wytchwood;

public class SmallPig : MarketPig
{
	protected override void SetupAnimations()
	{
		base.SetupAnimations();
		this.AnimationController.SetFootstepBone(0, 0, "footstep_left");
		this.AnimationController.SetFootstepBone(1, 0, "footstep_right");
	}
}
