/*
 * Draws a spinning ring and eye cursor for inspecting. StartCursor hides the system cursor and
 * shows both parts, and EndCursor hides them again. While the ring is visible, Update keeps the
 * eye on this transform, or after LockOn, on the screen point of a world position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Wytchwood
{
	public class InspectorCursor : MonoBehaviour
	{
		public RectTransform ringRect;
		public RectTransform eyeRect;
		public float ringSpinSpeed;
		public bool ringSpinCounterClockwise;
		private Vector3 lockOnTarget;

		public bool isLockedOn { get; private set; }

		public List<GameObject> eyeTypes;
		public enum EyeType { Act1, Act2, Act3 }
		public EyeType eyeType;

		public List<Transform> test;

		/// <summary>
		/// Shows only the eye object for the chosen act, so eyeTypes needs at least three entries.
		/// </summary>
		private void Awake()
		{
			switch (eyeType)
			{
				case EyeType.Act1:
					eyeTypes[0].SetActive(true);
					eyeTypes[1].SetActive(false);
					eyeTypes[2].SetActive(false);
					break;
				case EyeType.Act2:
					eyeTypes[0].SetActive(false);
					eyeTypes[1].SetActive(true);
					eyeTypes[2].SetActive(false);
					break;
				case EyeType.Act3:
					eyeTypes[0].SetActive(false);
					eyeTypes[1].SetActive(false);
					eyeTypes[2].SetActive(true);
					break;
			}
		}

		public void StartCursor()
		{
			CursorManager.Instance.SetCursorActive(false);
			ringRect.gameObject.SetActive(true);
			eyeRect.gameObject.SetActive(true);
			eyeRect.transform.position = transform.position;
		}
		public void EndCursor()
		{
			if (PlayerInput.CurrentInputMode == InputMode.KeyboardMouse)
				CursorManager.Instance.SetCursorActive(true);
			ringRect.gameObject.SetActive(false);
			eyeRect.gameObject.SetActive(false);
			eyeRect.transform.position = transform.position;
		}

		private void Update()
		{
			if (ringRect.gameObject.activeSelf)
			{
				if (!isLockedOn)
				{
					eyeRect.transform.position = transform.position;
				}
				else
				{
					// The world target is projected to the screen again each frame, so the eye
					// follows camera movement.
					eyeRect.transform.position = (Vector3)RectTransformUtility.WorldToScreenPoint(MBEvents.MonoBehaviourSingleton<WytchCamera>.Instance.CameraComponent, lockOnTarget);
				}

				// Unscaled time keeps the ring spinning when the time scale is zero; for example,
				// a speed of 180 at 60 fps turns it 3 degrees per frame.
				Vector3 spin = new Vector3(0, 0, ringSpinSpeed * Time.unscaledDeltaTime);
				ringRect.Rotate(spin);
			}
		}

		public void LockOn(Vector3 target)
		{
			isLockedOn = true;
			lockOnTarget = target;
		}
		public void ReleaseLockOn()
		{
			isLockedOn = false;
		}
	}
}
