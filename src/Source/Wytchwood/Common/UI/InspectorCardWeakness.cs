/*
 * Data for one weakness entry on the inspector card, read when the cursor hovers over it.
 */
using UnityEngine;

namespace Wytchwood
{
	public class InspectorCardWeakness : MonoBehaviour
	{
		[HideInInspector]
		public InventoryItem currentItem;

		public bool hidden;
		public bool conditional;

		public string text;

	}
}
