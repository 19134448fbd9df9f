/*
 * Scores 1 while the owner's Character reports IsAttacking and 0 otherwise. Setup caches that
 * Character, so Setup must run before Calculate.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsAttackingFactor : Factor
	{
		Character character;

		public IsAttackingFactor(Behavior behavior) :
			base(behavior, "IsAttackingFactor")
		{
		}

		public override void Setup()
		{
			base.Setup();

			character = behavior.Owner.GetComponent<Character>();
		}

		protected override float Calculate()
		{
			if (character.IsAttacking == false)
				return 0.0f;

			return 1.0f;
		}
	}
}
