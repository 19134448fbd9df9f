/*
 * Component that only stores a plant prefab reference for other code to read.
 */
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
	public class Seed : MonoBehaviour
    {
        public GameObject PlantPrefab;
    }
}
