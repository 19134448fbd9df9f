/*
 * Swaps its own GameObject for a randomly chosen prefab: Start spawns the copy under the same
 * parent, then LateUpdate destroys this placeholder, in edit mode too.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    [ExecuteInEditMode]
    public class RandomPrefab : MonoBehaviour
    {
        public List<GameObject> RandomPrefabs;
        private bool started;

        public void Start()
        {
            Create();
            started = true;
        }
        
        public void LateUpdate()
        {
            if(started)
            {
                DestroyImmediate(gameObject);
            }
        }

        public GameObject Create()
        {
            if(RandomPrefabs.Count == 0)
            {
                return null;
            }

            // Integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
            // picked.
            var newObject = Instantiate(RandomPrefabs[Random.Range(0, RandomPrefabs.Count)]);
            newObject.transform.SetParent(transform.parent, false);
            newObject.transform.position = transform.position;
            newObject.transform.localRotation *= transform.localRotation;
            // Multiplies scale per axis, e.g. prefab (2,1,1) under placeholder (0.5,3,1) gives
            // (1,3,1).
            newObject.transform.localScale = new Vector3(newObject.transform.localScale.x * transform.localScale.x, newObject.transform.localScale.y * transform.localScale.y, newObject.transform.localScale.z * transform.localScale.z);

            return newObject;
        }
    }
}
