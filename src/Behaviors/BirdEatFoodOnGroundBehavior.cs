/*
 * Drives a bird that searches the ground for food, wanders between tries, then eats and enables
 * the FlyoffBird art object. Each try looks for a nearby keyword transform and stores it as
 * SeedTransform. A hit walks to within 0.2 units of it; a miss picks a position within
 * WanderRange, walks there and pauses. A RepeaterTask runs these tries, and OnSelect sets its
 * count at random from the SearchTries range. Keywords and range come from the first
 * ProximityTrigger when one is present, and otherwise from FoodKeywords and SearchRange.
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
	public class BirdEatFoodOnGroundBehavior : Behavior
	{
		/// <summary>
		/// UnityEngine.Random.Range with int arguments excludes the maximum, so the defaults 2 and
		/// 4 give a try count of 2 or 3.
		/// </summary>
		[JsonProperty]
		public int SearchTriesRangeMin = 2;
		[JsonProperty]
		public int SearchTriesRangeMax = 4;
		[JsonProperty]
		public List<string> FoodKeywords;
		[JsonProperty]
		public float MovePauseTimeMin = 2;
		[JsonProperty]
		public float MovePauseTimeMax = 4;
		[JsonProperty]
		public float WaitbeforeEatingTime = 0.5f;
		[JsonProperty]
		public float SearchRange;
		[JsonProperty]
		public float WanderRange;

		/// <summary>
		/// Kept so that OnSelect can reset the try count each time the behavior is selected.
		/// </summary>
		private RepeaterTask searchRepeater;
		private ProximityTrigger proximityTrigger;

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

			Task findAndWalkToFoodTask = new SequenceTask(this, true, false).AddChildren(
					new NavMeshWalkToTransformTask(this, 0.2f, "SeedTransform"));

			Task findAndWalkToWanderTask = new SequenceTask(this, true, false).AddChildren(
					new FindPositionInRangeTask(this, "WanderPosition", WanderRange),
					new NavMeshWalkToPositionTask(this, 0.2f, "WanderPosition"),
					new WaitTask(this, MovePauseTimeMin, MovePauseTimeMax)
				);

			IfFindNearbyKeywordTransformTask findAction;

			if (proximityTrigger != null)
				findAction = new IfFindNearbyKeywordTransformTask(this, KeyWordE.ToKeyWordList(proximityTrigger.EntityKeywordNames),
					proximityTrigger.Range, "SeedTransform", findAndWalkToFoodTask, findAndWalkToWanderTask);
			else
				findAction = new IfFindNearbyKeywordTransformTask(this, KeyWordE.ToKeyWordList(FoodKeywords), SearchRange, "SeedTransform",
					findAndWalkToFoodTask, findAndWalkToWanderTask);

			root = new RootTask(this);
			root.AddChild(
				new SequenceTask(this, true, false).AddChildren(
					new StopMovementTask(this),
					new WaitTask(this, 0.5f, 2.5f),
					searchRepeater = new RepeaterTask(this, 0, 
						findAction
					),
					new StartEatingTask(this, "SeedTransform"),
					new SetVariableTask(this, "AnimationName", () => "eat"),
					new SetCharacterActionTask(this, "AnimationName", () => GetVariable<Transform>("SeedTransform")),
					new WaitForActionEndTask(this),
					new SetEnableArtObjectTask(this, "FlyoffBird", true)
				)
			);

			base.SetupTasks();
		}

		public override void OnSelect()
		{
			base.OnSelect();

			rn.IsSeekingFood = true;

			searchRepeater.Count = UnityEngine.Random.Range(SearchTriesRangeMin, SearchTriesRangeMax);
		}

		public override void OnDeselect()
		{
			base.OnDeselect();

			rn.IsSeekingFood = false;
		}
	}
}
