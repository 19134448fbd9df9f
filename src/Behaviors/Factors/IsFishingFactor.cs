/*
 * Scores 1 while the shared FishingManager instance reports that fishing is in progress and 0
 * otherwise.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsFishingFactor : Factor
	{
		public IsFishingFactor(Behavior behavior) :
			base(behavior, "IsFishing")
		{
		}

		protected override float Calculate()
		{
			if (!FishingManager.Instance.IsFishing)
				return 0.0f;

			return 1.0f;
		}
	}
}
