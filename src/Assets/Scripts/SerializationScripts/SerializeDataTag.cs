/*
 * Component holding a GUID and prefab details; DisallowMultipleComponent permits one per
 * GameObject.
 */
using UnityEngine;

namespace Wytchwood
{
    [DisallowMultipleComponent]
    public class SerializeDataTag : MonoBehaviour
    {
		public string GUID;

        public string PrefabPath;
        public bool IsPrefab;
    }
}
