/*
 * Runs every WytchEvent in the list, in order, when the scene starts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
	public class DoEventsOnStart : ObjectiveActivator
	{
		public List<WytchEvent> TryEvents;

		public override void OnSceneStart()
		{
			foreach (var ev in TryEvents)
			{
				ev.DoEvent();
			}

		}
	}
}
