/*
 * An empty component with no fields or behaviour of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Wytchwood
{
	public class MapPin : MonoBehaviour
	{
	}
}
