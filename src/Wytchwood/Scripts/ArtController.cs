/*
 * Keeps art objects that can be looked up by name, and records the real object's position every
 * frame.
 */
using UnityEngine;

namespace Wytchwood
{
	public class ArtController : MonoBehaviour
	{
		public GameObject[] ArtObjects;

		public GameObject RealObject;

		public Vector3 LastRealObjectPos;

		private void Update()
		{
			if (this.RealObject != null)
			{
				// The position is only overwritten while RealObject is non-null, so the last value
				// stays available afterwards.
				this.LastRealObjectPos = this.RealObject.transform.position;
			}
		}

		public GameObject GetArtObjectByName(string name)
		{
			GameObject[] artObjects = this.ArtObjects;
			for (int i = 0; i < artObjects.Length; i++)
			{
				GameObject gameObject = artObjects[i];
				// Null entries are skipped, the first name match wins, and null is returned when
				// nothing matches.
				if (!(gameObject == null) && gameObject.name == name)
				{
					return gameObject;
				}
			}
			return null;
		}
	}
}
