/*
 * Places and sizes one map icon over a map image. SetPosition projects the followed transform
 * through the map camera into the map rect's pixel space. UpdateScale cancels the map's zoom and
 * the root canvas scale so the icon keeps a steady size on screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
	public class MapIcon : MonoBehaviour
	{
		public RectTransform RectTransform;
		public Transform ReferenceObjectTransform;
		public Entity ReferenceObjectEntity;

		public GameObject spawner;

		[HideInInspector]
		public bool revealed = false;

		public void Initialize(Transform referenceObjectTransform)
		{
			RectTransform = GetComponent<RectTransform>();
			ReferenceObjectTransform = referenceObjectTransform;
			// The Entity reference is filled only when the followed object has one; otherwise it
			// keeps its earlier value.
			if (referenceObjectTransform.GetComponent<Entity>())
			{
				ReferenceObjectEntity = referenceObjectTransform.GetComponent<Entity>();
			}
		}

		public void SetPosition(RectTransform mapRect, Camera mapCamera)
		{
			Vector3 vec = mapCamera.WorldToViewportPoint(ReferenceObjectTransform.position);
			// Viewport coordinates from 0 to 1 are scaled to the map rect's size. For example, a
			// viewport point of (0.25, 0.5) on an 800 by 600 rect gives an anchored position of
			// (200, 300). Depth is dropped.
			vec = new Vector2(vec.x * mapRect.rect.width, vec.y * mapRect.rect.height);
			RectTransform.anchoredPosition = vec;
		}

		public void SetPosition(Vector2 anchorPosition)
		{
			RectTransform.anchoredPosition = anchorPosition;
		}

		public void UpdateScale(RectTransform mapRect)
		{
			// For example, with the map zoomed to 2 and a root scale of 0.5, the result is 1 / 2 /
			// 0.5 = 1, which doubles to 2.
			float scale = 1 / mapRect.localScale.x / transform.root.localScale.x;
			scale *= 2;

			transform.localScale = new Vector3(scale, scale, scale);
		}
	}
}
