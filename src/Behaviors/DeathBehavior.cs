/*
 * Plays an optional particle effect and death animation, then destroys the owning game object. The
 * particle branch is guarded by ParticleEffect being non-empty and the animation branch by
 * DeathAnimation being non-empty. When both are empty, the tree goes straight to destroying the
 * owner.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;
using Wytchwood;

namespace Wytchwood.Behaviors
{
	[JsonObject(MemberSerialization.OptIn)]
	public class DeathBehavior : Behavior
	{
		[JsonProperty]
		public string DeathAnimation;
		[JsonProperty]
		public string ParticleEffect;

		protected override void SetupTasks()
		{
			root = new RootTask(this);
			root.AddChild(
					new SequenceTask(this, true, false).AddChildren(
						new ConditionalTask(this, () => !string.IsNullOrEmpty(ParticleEffect),
							new SequenceTask(this, true, false).AddChild(
							new ParticleEffectTask(this, ParticleEffect))
						),
						new ConditionalTask(this, () => !string.IsNullOrEmpty(DeathAnimation),
							new SequenceTask(this, true, false).AddChildren(
							new SetTreeLockTask(this, true),
							new SetVariableTask(this, "AnimationName", () => DeathAnimation),
							new SetCharacterActionTask(this, "AnimationName"),
							new WaitForActionEndTask(this),
							new SetTreeLockTask(this, false))
						),
						new DestroyGameObjectTask(this, owner)
				)
			);

			base.SetupTasks();
		}
	}
}
