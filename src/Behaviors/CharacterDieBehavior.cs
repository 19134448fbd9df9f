/*
 * Runs the character's death through a single CharacterDieTask on the owner.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;
using Wytchwood;

namespace Wytchwood.Behaviors
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CharacterDieBehavior : Behavior
	{
		protected override void SetupTasks()
		{
			root = new RootTask(this);
			root.AddChild(
				new SequenceTask(this, true, false).AddChildren(
					new CharacterDieTask(this, owner)
				)
			);

			base.SetupTasks();
		}

		/// <summary>
		/// Cuts short an attack or warn action that is still playing, then passes triggerOn to the
		/// base; any other action keeps running.
		/// </summary>
		public override bool Trigger(bool triggerOn)
		{
			if(rn.AnimationController.CurrentAction == "attack" ||
				rn.AnimationController.CurrentAction == "warn")
			{
				rn.AnimationController.StopAction();
			}

			return base.Trigger(triggerOn);
		}

		public override void OnSelect()
		{
			base.OnSelect();
		}
	}
}
