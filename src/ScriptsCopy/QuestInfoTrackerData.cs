using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
	// Timings and texts of the quest tracker HUD (QuestInfoUpdateV2).
	public class QuestInfoTrackerSettings : ScriptableObject
	{
		public string QuestAddedText = "New Quest";
		public float NewQuestIntroDuration = 3f;
		public float AnimateUpdateDuration = 0.6f;
		public float FadeInDuration = 0.3f;
		public float InteractTimerDuration = 1f;
		/// <summary>
		/// Seconds of uninterrupted gameplay Update waits before applying a pending HUD change.
		/// </summary>
		public float GamepleyBufferDuration = 1f;
		public float Padding = 10f;
	}

	// An objective as the HUD tracks it, with the objectives that follow it in sequence.
	public class HUDObjectiveInfo
	{
		public WytchQuestObjective thisObj;
		public List<WytchQuestObjective> childObjs;

		public HUDObjectiveInfo(WytchQuestObjective objective)
		{
			thisObj = objective;
			// Copies the children into a new list. A null objective or child list gives an empty
			// list, so childObjs is never null.
			childObjs = objective != null && objective.ChildObjectives != null ? new List<WytchQuestObjective>(objective.ChildObjectives) : new List<WytchQuestObjective>();
		}
	}

	// A queued HUD change: the completed objective at index is replaced by the objectives that follow it.
	public class ReplaceObjectives
	{
		public int index;
		public List<HUDObjectiveInfo> newObjectiveInfos;
		public HUDObjectiveInfo objectiveToReplace;
	}
}
