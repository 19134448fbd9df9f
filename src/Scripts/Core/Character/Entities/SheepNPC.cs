/*
 * Switches the sheep's Spine skin to colorSkinName once the ColorChanged objective is complete.
 * This happens at start if the objective is already done, or later through its completion event.
 */
namespace Wytchwood
{
	using System.Collections;

	public class SheepNPC : Villager
	{

		public WytchQuestObjective ColorChanged;
		public string colorSkinName;

		protected override IEnumerator Start()
		{
			yield return base.Start();

			if (ColorChanged.GameSet_Completed)
			{
				SetSkinColorful();
			}
			else
			{
				ColorChanged.Event_OnComplete.AddListener(SetSkinColorful);
			}
		}

		public void SetSkinColorful()
		{
			AnimationController.SkeletonAnimation.skeleton.SetSkin(colorSkinName);
		}
	}
}
