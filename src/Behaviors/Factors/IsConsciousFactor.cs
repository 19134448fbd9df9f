/*
 * Scores 0 while the owner's cached Character is sleeping, recovering or defeated, and 1
 * otherwise, including when the owner has no Character. Setup fills the cache.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsConsciousFactor : Factor
	{
		Character character;

		public IsConsciousFactor(Behavior behavior) :
			base(behavior, "IsConscious")
		{
		}

		public override void Setup()
		{
			character = behavior.Owner.GetComponent<Character>();
		}

		protected override float Calculate()
		{
			if (character == null)
				return 1f;

			if(character.IsSleeping || character.IsRecovering || character.IsDefeated)
			{
				return 0.0f;
			}

			return 1.0f;
		}
	}
}
