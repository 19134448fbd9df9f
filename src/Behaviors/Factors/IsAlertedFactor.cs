/*
 * Scores 1 while the owner has an Alerted component and 0 otherwise, checking again on each
 * calculation.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsAlertedFactor : Factor
	{
		public IsAlertedFactor(Behavior behavior) :
			base(behavior, "IsAlertedFactor")
		{
		}

		protected override float Calculate()
		{
			if (behavior.Owner.GetComponent<Alerted>() == null)
				return 0.0f;

			return 1.0f;
		}
	}
}
