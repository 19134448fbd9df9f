/*
 * Runs a list of WytchEvents when a chosen object enters this collider, or, in prefab mode, when
 * any entering object has a Tag component of the same runtime type as the one on ObjectToTrigger.
 * Start waits for the engine to be ready, then Initialize turns the collider into a trigger and
 * uses the player as the target if none is set. Trigger entries that arrive before the engine is
 * ready are held by a coroutine that checks every 0.01 seconds. An optional check skips the events
 * unless the player light is brighter than its passive intensity.
 */
using UnityEngine;
using System.Collections;

namespace Wytchwood
{
	public class DoEventOnTriggerEnter : MonoBehaviour
	{
		public bool checkForTimeCondition;
		public bool checkForPlayerLight;
		public MoonPhase targetMoonPhase;
		[Space]
		public GameObject ObjectToTrigger;
		[Tooltip("If this object is a prefab, you must add a custom 'Tag' component to that object")]
		public bool IsPrefab;
		public System.Collections.Generic.List<WytchEvent> TryEvents;
		private Tag objectTag;

		private bool PlayerLightOn()
		{
			// The comparison is strict, so a light at exactly the passive intensity counts as off.
			return Player.Instance.PlayerLight.intensity > Engine.Instance.PlayerSettings.PlayerLightPassiveIntensity;
		}

		private bool initialized = false;

		private IEnumerator Start()
		{
			while (!Engine.Instance.IsReady)
			{
				yield return new WaitForSeconds(0.01f);
			}

			Initialize();
		}

		void Initialize()
		{
			GetComponent<Collider>().isTrigger = true;

			if (ObjectToTrigger == null)
			{
				ObjectToTrigger = Player.Instance.gameObject;
			}

			if (IsPrefab)
			{
				objectTag = ObjectToTrigger.GetComponent<Tag>();
			}

			initialized = true;
		}

		private void OnTriggerEnter(Collider other)
		{
			// Only process if engine is properly initialized
			if (!Engine.Instance.IsReady)
			{
				StartCoroutine(DelayedOnTriggerEnter(other));
				return;
			}

			ExecuteOnTriggerEnter(other);
		}

		private IEnumerator DelayedOnTriggerEnter(Collider other)
		{
			while (!Engine.Instance.IsReady)
			{
				yield return new WaitForSeconds(0.01f);
			}
			ExecuteOnTriggerEnter(other);
		}
		private void ExecuteOnTriggerEnter(Collider other)
		{
			if (other == null)
			{
				return;
			}

			if (checkForPlayerLight)
			{
				if (!PlayerLightOn())
				{
					return;
				}
			}

			// An entry can be handled once the engine is ready but before Start's polling loop has
			// called Initialize, so initialization also happens here on first use.
			if (!initialized)
			{
				Initialize();
			}

			var comp = other.GetComponent<Tag>();
			if (IsPrefab && comp == null)
			{
				return;
			}

			if (other.gameObject == ObjectToTrigger || (IsPrefab && comp.GetType() == objectTag.GetType()))
			{
				foreach (var ev in TryEvents)
				{
					ev.DoEvent();
				}
			}
		}
	}
}
