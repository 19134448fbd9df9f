/*
 * Makes a fish dart away from the nearest splash and then face its destination. Splash keywords
 * and radius come from the first ProximityTrigger when one is present, and otherwise from
 * SplashKeywords and SplashRadius. The locked inner sequence finds the splash and stores the
 * direction away from it. It then picks a water goal FleeDistance along that direction, or a point
 * in the FishingNavMesh through the other branch. It pushes the agent's velocity toward the goal
 * and swims there at MoveSpeed. SetOrientationTask then turns the fish toward FishGoal.
 */
using System.Collections.Generic;
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AI;
using Wytchwood;

namespace Wytchwood.Behaviors
{
	[JsonObject(MemberSerialization.OptIn)]
	public class FishFleeSplashBehavior : Behavior
	{
		[JsonProperty]
		public float SplashRadius = 5;
		[JsonProperty]
		public float FleeDistance = 10f;
		[JsonProperty]
		public float MoveSpeed = 40f;
		[JsonProperty]
		public List<string> SplashKeywords;

		FindNearestEntityTask findNearestEntityTask;
		ProximityTrigger proximityTrigger;

		protected override void SetupTasks()
		{
			proximityTrigger = null;
			foreach (BehaviorTrigger trigger in behaviorTriggers)
			{
				if (trigger is ProximityTrigger)
				{
					proximityTrigger = (ProximityTrigger)trigger;
					break;
				}
			}

			if (proximityTrigger != null)
				findNearestEntityTask = new FindNearestEntityTask(this, KeyWordE.ToKeyWordList(proximityTrigger.EntityKeywordNames), proximityTrigger.Range);
			else
				findNearestEntityTask = new FindNearestEntityTask(this, KeyWordE.ToKeyWordList(SplashKeywords), SplashRadius);

			// Both variables start as zero vectors before any task writes to them.
			CreateVariable("FleeDirection", Vector3.zero);
			CreateVariable("FishGoal", Vector3.zero);

			root = new RootTask(this);

			root.AddChild(
				new SequenceTask(this, true, true, true).AddChildren(
					new SequenceTask(this, true, false).AddChildren(
						new SetTreeLockTask(this, true),
						findNearestEntityTask,
						new SetVariableTask(this, "FleeDirection", delegate
						{
							// Negating the normalized offset to the splash points away from it: an
							// offset of (3,0,4) gives (-0.6,0,-0.8).
							return -findNearestEntityTask.RelativeToTarget.normalized;
						}),
						new ConditionalTask(this,
							new FindPositionInDirectionTask(this, "FleeDirection", "FishGoal", NavMesh.GetAreaFromName("Water"), FleeDistance),
							null,
							new FindPositionInNavMeshTask(this, "FishingNavMesh", "FishGoal", NavMesh.GetAreaFromName("Water"))
						),
						new GenericActionTask(this, delegate {
							Vector3 swimDir = (GetVariable<Vector3>("FishGoal") - owner.transform.position).normalized;
							owner.GetComponent<NavMeshAgent>().velocity = swimDir * MoveSpeed;
						}),
						new NavMeshWalkToPositionTask(this, 0.5f, "FishGoal", MoveSpeed),
						new SetTreeLockTask(this, false)
					),
					new SetOrientationTask(this, "FishGoal")
				)
			);

			base.SetupTasks();
		}
	}
}
