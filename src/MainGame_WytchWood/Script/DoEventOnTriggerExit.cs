/*
 * Runs every event in TryEvents when a collider leaves this trigger and is the target object, or,
 * in prefab mode, carries a Tag of the target's runtime type. Awake defaults the target to the
 * player.
 */
using UnityEngine;

namespace Wytchwood
{
	public class DoEventOnTriggerExit : MonoBehaviour
	{
		public GameObject ObjectToTrigger;
		[Tooltip("If this object is a prefab, you must add a custom 'Tag' component to that object")]
		public bool IsPrefab;
		public System.Collections.Generic.List<WytchEvent> TryEvents;
		private Tag objectTag;

		private void Awake()
		{
			if (ObjectToTrigger == null)
			{
				ObjectToTrigger = Player.Instance.gameObject;
			}

			if (IsPrefab)
			{
				objectTag = ObjectToTrigger.GetComponent<Tag>();
			}
		}

		private void OnTriggerExit(Collider other)
		{
			var comp = other.GetComponent<Tag>();

			// The early return keeps comp non-null before comp.GetType() below.
			if (comp == null && IsPrefab)
			{
				return;
			}

			if ((IsPrefab && comp.GetType() == objectTag.GetType()) || other.gameObject == ObjectToTrigger)
			{
				foreach (var ev in TryEvents)
				{
					ev.DoEvent();
				}
			}
		}
	}
}
