/*
 * Casts a home spell: once the spell's condition passes, it refuses in either witch house scene
 * with a console message. Otherwise it starts a player animation. Most cases hand that start to
 * Player.Instance.HaltUntilComplete as a callback; only THROW starts at once.
 */
using Rewired;
using UnityEngine;

namespace Wytchwood
{
	public class HomeSpell : Spell
	{
		public override void Use()
		{
			// Check condition first
			if (!CheckCondition()) return;

			if (Engine.Instance.CurrentSceneName == "witchhouse" || Engine.Instance.CurrentSceneName == "witchhouse_house")
			{
				UIGame.AddConsoleMessage("I'm already home!", "");
				return;
			}

			// A self-cast passes Tag to StartCast, while the CAST branch passes animationName.
			if (CanUseOnSelf)
			{
				Player.Instance.HaltUntilComplete = () =>
				{
					PlayerCharacter.Instance.StartCast(Tag, null);
				};
			}
			else
			{
				// A CastStyle outside these three cases does nothing.
				switch (CastStyle)
				{
					case CastStyle.THROW:
						PlayerCharacter.Instance.StartThrow(null);
						break;
					case CastStyle.CAST:
						Player.Instance.HaltUntilComplete = () =>
						{
							PlayerCharacter.Instance.StartCast(animationName, null);
						};
						break;
					case CastStyle.PLACE:
						Player.Instance.HaltUntilComplete = () =>
						{
							PlayerCharacter.Instance.StartPlace();
						};
						break;
				}
			}
		}
	}
}
