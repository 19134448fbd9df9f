/*
 * Scores 1 while the shared FishingManager instance reports a hooked fish and 0 otherwise.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsFishHookedFactor : Factor
	{
		public IsFishHookedFactor(Behavior behavior) :
			base(behavior, "IsFishHooked")
		{
		}

		protected override float Calculate()
		{
			if (!FishingManager.Instance.IsHooked)
				return 0.0f;

			return 1.0f;
		}
	}
}
