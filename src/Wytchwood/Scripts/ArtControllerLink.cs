/*
 * Holds a reference to an ArtController on a GameObject.
 */
using UnityEngine;

namespace Wytchwood
{
	public class ArtControllerLink : MonoBehaviour
	{
		public ArtController ArtController;
	}
}
