/*
 * Builds an attack routine for the owning character as a behavior tree, set up once in SetupTasks.
 * The target search uses the keywords and range of the first attached ProximityTrigger when there
 * is one, and otherwise the serialized EntityKeywords and Range. The sequence stops movement,
 * finds the nearest matching entity and stores it as AttackTarget. It walks closer when the target
 * is farther than the character's AttackThreshold, faces the target, plays the AttackName action,
 * waits for that action to end and then pauses. OnSelect sets rn.IsHostile and OnDeselect clears
 * it.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using Wytchwood;

namespace Wytchwood.Behaviors
{
	[JsonObject(MemberSerialization.OptIn)]
	public class AttackBehavior : Behavior
	{
		/// <summary>
		/// Seconds waited after each attack action ends, before the sequence completes.
		/// </summary>
		[JsonProperty]
		public float AttackDelay = 1.5f;
		[JsonProperty]
		public float Range = 5;
		[JsonProperty]
		public string AttackName = "attack";
		[JsonProperty]
		public List<string> EntityKeywords;
		[JsonProperty]
		public Vector3 AttackPositionOffset;

		/// <summary>
		/// Kept as a field so the lambdas in the tree read the target and distance that this same
		/// task instance found.
		/// </summary>
		private FindNearestEntityTask findNearestEntityTask;
		private ProximityTrigger proximityTrigger;

		protected override void SetupTasks()
		{
			CharacterProperties characterProps = rn.CharacterProperties;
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
				findNearestEntityTask = new FindNearestEntityTask(this, KeyWordE.ToKeyWordList(EntityKeywords), Range);

			root = new RootTask(this);
			root.AddChild(
				new SequenceTask(this, true, false).AddChildren(
					new StopMovementTask(this),
					findNearestEntityTask,
					new SetVariableTask(this, "AttackTarget", () => 
						findNearestEntityTask.TargetEntity
					),
					new ConditionalTask(this, () => 
						findNearestEntityTask.DistanceFromTarget > characterProps.AttackThreshold,
						new NavMeshWalkToTransformTask(this, characterProps.AttackThreshold, "AttackTarget", AttackPositionOffset)
					),
					new FacePositionTask(this, 0.5f, () => findNearestEntityTask.TargetEntity),
					new SetVariableTask(this, "AnimationName", () => AttackName),
					new SetCharacterActionTask(this, "AnimationName", () => findNearestEntityTask.TargetEntity),
					new WaitForActionEndTask(this),
					new WaitTask(this, AttackDelay)
				)
			);

			base.SetupTasks();
		}

		public override void OnSelect()
		{
			base.OnSelect();

			rn.IsHostile = true;
		}

		public override void OnDeselect()
		{
			base.OnDeselect();

			rn.IsHostile = false;
		}
	}
}
