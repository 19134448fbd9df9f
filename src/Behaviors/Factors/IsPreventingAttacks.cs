/*
 * Scores 1 while the owner carries a PreventAttacks component and 0 otherwise, looking the
 * component up afresh on each calculation.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsPreventingAttacks : Factor
	{
		public IsPreventingAttacks(Behavior behavior) :
			base(behavior, "IsPreventingAttacks")
		{
		}

		protected override float Calculate()
		{
			if (behavior.Owner.GetComponent<PreventAttacks>() == null)
				return 0.0f;

			return 1.0f;
		}
	}
}
