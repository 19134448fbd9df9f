using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
	public class MapIconHandler : MonoBehaviour
	{
		public Sprite icon;
		public GameObject MapIconPrefab;

		[Tooltip("If true, this icon will never appear on the map screen")]
		public bool neverDisplayIcon;

		[Tooltip("If true, this icon will only appear if the player gets within a certain radius of it, if false, the mapicon will be visible as soon as the player enters the map")]
		public bool permanent;

		[HideInInspector]
		public bool initialized;

		[HideInInspector]
		public bool iconExists;

		public void OnSpawn(GameObject spawner)
		{
			// we never display this icon, don't bother with anything else
			if (neverDisplayIcon)
			{
				return;
			}

			_ = GetComponent<Entity>() == null;
		}

		public void EnableIcon()
		{

			if (initialized)
			{
				// we never display this icon, don't bother with anything else
				if (neverDisplayIcon)
				{
					return;
				}

				if (!iconExists)
				{
					_ = GetComponent<Entity>() == null;
					return;
				}

				UIMap.Instance.ToggleMapIcon(GetComponent<Entity>(), true);
			}
		}

		public void DisableIcon()
		{
			// we never display this icon, don't bother with anything else
			if (neverDisplayIcon)
			{
				return;
			}

			if (iconExists)
			{
				UIMap.Instance.ToggleMapIcon(GetComponent<Entity>(), false);
			}
		}

		void OnEnable()
		{
			EnableIcon();
		}

		void OnDisable()
		{
			DisableIcon();
		}

		void OnDestroy()
		{
		}
	}
}
