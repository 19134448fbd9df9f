using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
	// Runs its events when something interacts with this entity.
	public class DoEventOnInteractWithThisEntity : Interactable
	{
		public List<WytchEvent> TryEvents = new List<WytchEvent>();

		public override bool CanInteract(GameObject otherGameObject)
		{
			return base.CanInteract(otherGameObject) && TryEvents.Exists(e => e.CanDoEvent());
		}

		public override bool Interact(GameObject otherGameObject, params object[] properties)
		{
			bool any = false;
			foreach (WytchEvent ev in TryEvents)
			{
				any |= ev.DoEvent();
			}
			return any;
		}
	}

	// Events an InteractableForEvent runs.
	public class DoEventOnInteractWithEntities : MonoBehaviour
	{
		public List<WytchEvent> TryEvents = new List<WytchEvent>();

		public bool CanDoAnyEvents()
		{
			return TryEvents.Exists(e => e.CanDoEvent());
		}

		public void DoEvents()
		{
			foreach (WytchEvent ev in TryEvents)
			{
				ev.DoEvent();
			}
		}
	}

	// Events the inspector runs when this entity is inspected.
	public class DoEventOnInspection : DoEventOnInteractWithEntities
	{
	}
}
