/*
 * Declares a MonoBehaviour with empty Start and Update methods.
 */
using UnityEngine;

namespace Wytchwood
{
	public class HitEffect : MonoBehaviour
	{
		private void Start()
		{
		}

		private void Update()
		{
		}
	}
}
