/*
 * Switches the root animation between an open and a plain idle according to IsOpen.
 */
using UnityEngine;
using Wytchwood;

public class AncientOne : Character
{
	public bool IsOpen;

	protected override void UpdateRootAnimation()
	{
		string currentRoot = this.AnimationController.CurrentRoot;
		if (this.IsOpen)
		{
			if (currentRoot != "idle_open")
			{
				// The open action plays only on the change to idle_open, because later updates
				// find that root already set.
				base.SetAction("open", new object[0]);
				this.AnimationController.SetRoot("idle_open", false);
				return;
			}
		}
		else if (currentRoot != "idle")
		{
			this.AnimationController.SetRoot("idle", false);
		}
	}
}
