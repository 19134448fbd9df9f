/*
 * Keeps an icon layer aligned with the map image by copying the map's scale and anchored position
 * every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
	public class MapIconLayer : MonoBehaviour
	{
		public RectTransform selfRect;
		public RectTransform mapRect;

		void Update()
		{
			selfRect.localScale = mapRect.localScale;
			selfRect.anchoredPosition = mapRect.anchoredPosition;
		}
	}
}
