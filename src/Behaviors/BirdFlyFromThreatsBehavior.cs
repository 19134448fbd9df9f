/*
 * Makes a bird fly off in one step: the tree enables the art object named by flyoffObjectName,
 * which defaults to FlyoffBird, and then destroys the owning game object.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;
using Wytchwood;

namespace Wytchwood.Behaviors
{
	[JsonObject(MemberSerialization.OptIn)]
	public class BirdFlyFromThreatsBehavior : Behavior
	{
		[JsonProperty]
		public string flyoffObjectName = "FlyoffBird";

		protected override void SetupTasks()
		{
			root = new RootTask(this);
			root.AddChild(

				new SequenceTask(this, true, false).AddChildren(
					new SetEnableArtObjectTask(this, flyoffObjectName, true),
					new DestroyGameObjectTask(this, Owner)
				)
			);

			base.SetupTasks();
		}
	}
}
