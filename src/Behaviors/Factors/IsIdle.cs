/*
 * Scores 1 while the owner carries an Idle component and 0 otherwise, checking again on each
 * calculation.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsIdle : Factor
	{
		public IsIdle(Behavior behavior) :
			base(behavior, "Is Idle")
		{
		}

		protected override float Calculate()
		{
			if (behavior.Owner.GetComponent<Idle>() == null)
				return 0.0f;

			return 1.0f;
		}
	}
}
