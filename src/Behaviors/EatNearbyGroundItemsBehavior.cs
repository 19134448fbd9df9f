/*
 * Makes a character walk to the nearest item that matches its keywords and eat it. Keywords and
 * range come from the first ProximityTrigger when one is present, and otherwise from ItemKeywords
 * and Range. The item's transform is stored as ItemToEat for the walk task. On arrival the tree
 * lock is taken and movement stops. The character waits WaitBeforeEating seconds, plays the eat
 * action to its end and pauses for a MovePauseTime span before the lock is released. OnSelect sets
 * rn.IsSeekingFood and OnDeselect clears it.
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
	public class EatNearbyGroundItemsBehavior : Behavior
	{
		[JsonProperty]
		public float Range = 5;
		[JsonProperty]
		public List<string> ItemKeywords;
		[JsonProperty]
		public float MovePauseTimeMin = 0.5f;
		[JsonProperty]
		public float MovePauseTimeMax = 1.5f;
		[JsonProperty]
		public float WaitBeforeEating = 1;
		/// <summary>
		/// When empty, the character walks to the item itself; any other value makes the walk use
		/// an offset from the named bone instead.
		/// </summary>
		[JsonProperty]
		public string BoneName = "";

		private FindNearestEntityTask findNearestEntityTask;
		private ProximityTrigger proximityTrigger;

		protected override void SetupTasks()
		{
			CharacterProperties characterProps = owner.GetComponent<Character>().CharacterProperties;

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
				findNearestEntityTask = new FindNearestEntityTask(this, KeyWordE.ToKeyWordList(ItemKeywords), Range);

			Task walkToEntityTask;

			// The plain walk stops at 70% of InteractDistance, so an InteractDistance of 2 gives a
			// stop distance of 1.4, inside interaction reach.
			if (BoneName == "")
				walkToEntityTask = new NavMeshWalkToTransformTask(this, characterProps.InteractDistance * 0.7f, "ItemToEat");
			else
				walkToEntityTask = new NavMeshWalkToTransformWithBoneOffsetTask(this, 0, "ItemToEat", BoneName);

			root = new RootTask(this);
			root.AddChildren(
				new SequenceTask(this, true, false).AddChildren(
					new StopMovementTask(this),
					findNearestEntityTask,
					new SetVariableTask(this, "ItemToEat", () =>
						findNearestEntityTask.TargetEntity.transform
					),
					walkToEntityTask,
					new SetTreeLockTask(this, true),
					new StopMovementTask(this),
					new WaitTask(this, WaitBeforeEating, WaitBeforeEating),
					new SetVariableTask(this, "AnimationName", () => "eat"),
					new SetCharacterActionTask(this, "AnimationName", () => findNearestEntityTask.TargetEntity),
					new WaitForActionEndTask(this),
					new WaitTask(this, MovePauseTimeMin, MovePauseTimeMax),
					new SetTreeLockTask(this, false)
				)
			);

			base.SetupTasks();
		}

		public override void OnSelect()
		{
			base.OnSelect();
			rn.IsSeekingFood = true;
		}

		public override void OnDeselect()
		{
			base.OnDeselect();

			rn.IsSeekingFood = false;
		}
	}
}
