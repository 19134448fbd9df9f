/*
 * Scores 1 while the owner's Character reports IsSleeping and 0 otherwise, using the Character
 * that Setup caches before any calculation.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsIncapacitatedFactor : Factor
	{
		Character character;

		public IsIncapacitatedFactor(Behavior behavior) :
			base(behavior, "IsSleeping")
		{
		}

		public override void Setup()
		{
			character = behavior.Owner.GetComponent<Character>();
		}

		protected override float Calculate()
		{
			if (character.IsSleeping == false)
				return 0.0f;

			return 1.0f;
		}
	}
}
