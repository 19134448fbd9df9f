/*
 * Runs a list of WytchEvents once the linked objective is complete. If it is already complete at
 * scene start they run at once; otherwise they run from the objective's completion event. Nothing
 * happens when no objective is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
	public class DoEventsOnObjectiveComplete : ObjectiveActivator
    {
        public List<WytchEvent> TryEvents;

		public override void OnSceneStart()
		{
			if (Objective == null)
			{
				return;
			}
			if (Objective.GameSet_Completed)
			{
				OnObjective_Completed();
			}
			else
			{
				Objective.Event_OnComplete.AddListener(OnObjective_Completed);
			}
		}

		[MBEvents.EventAttributeRunWhenDisabled]
		public void OnObjective_Completed()
        {
			for (int i = 0; i < TryEvents.Count; i++)
            {
				TryEvents[i].DoEvent();
            }
        }
	}
}
