/*
 * Makes a fish find the nearest bait, close in on it and then lunge. The bait search uses the
 * keywords and range of the first ProximityTrigger when one exists, and otherwise FishBaitKeywords
 * and VisionDistance. The bait's transform is stored as BaitTransform. The walk toward it is
 * guarded by the distance being greater than LungeDistance, and a LerpToTransformTask then moves
 * the fish onto it at LungeRate. The last step branches on FishingManager.Instance.IsHooked, a
 * flag shared by every fish. One branch is null; the other adds an IsHooked component to this fish
 * and sets the flag.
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
	public class FishEatBaitBehavior : Behavior
	{
		[JsonProperty]
		public float VisionDistance = 5f;
		[JsonProperty]
		public float LungeDistance = 1f;
		[JsonProperty]
		public float LungeRate = 0.1f;
		[JsonProperty]
		public List<string> FishBaitKeywords;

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
				findNearestEntityTask = new FindNearestEntityTask(this, KeyWordE.ToKeyWordList(FishBaitKeywords), VisionDistance);

			root = new RootTask(this);
			root.AddChild(
				new SequenceTask(this, true, false).AddChildren(
					findNearestEntityTask,
					new SetVariableTask(this, "BaitTransform", () => findNearestEntityTask.TargetEntity.transform),
					new ConditionalTask(this, () => findNearestEntityTask.DistanceFromTarget > LungeDistance, 
						new NavMeshWalkToTransformTask(this, LungeDistance, "BaitTransform")
					),
					new LerpToTransformTask(this, owner, "BaitTransform", LungeRate),
					new ConditionalTask(this, delegate { return FishingManager.Instance.IsHooked; }, 
						null, 
						new SequenceTask(this, true, false).AddChildren(
							new AddComponentTask(this, typeof(IsHooked)),
							new GenericActionTask(this, delegate { 
								// Setting the shared flag here changes the result of the branch
								// condition above for every later check, by this fish or any
								// other.
								FishingManager.Instance.IsHooked = true;
							})
						)
					)
				)
			);

			base.SetupTasks();
		}
	}
}
