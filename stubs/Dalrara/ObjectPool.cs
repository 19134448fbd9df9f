// Stand-in for Dalrara Collections (Dalrara.Collections): a pool of prefab instances reused instead of destroyed.
using System.Collections.Generic;
using UnityEngine;

namespace Dalrara.Collections
{
    public class ObjectPool<T> where T : Component
    {
        readonly GameObject prefab;
        readonly int maxSize;
        readonly List<GameObject> active;
        readonly Stack<GameObject> free = new Stack<GameObject>();

        public ObjectPool(GameObject prefab, int initialSize, int maxSize)
        {
            this.prefab = prefab;
            this.maxSize = maxSize;
            active = new List<GameObject>(initialSize);
        }

        /// <summary>Takes a free instance (or makes one) under parent and activates it; false when maxSize are in use.</summary>
        public bool CreateObject(out T obj, Transform parent)
        {
            obj = null;
            if (Count() >= maxSize) return false;
            while (free.Count > 0 && free.Peek() == null) free.Pop();
            GameObject go = free.Count > 0 ? free.Pop() : Object.Instantiate(prefab);
            go.transform.SetParent(parent, false);
            go.SetActive(true);
            active.Add(go);
            obj = go.GetComponent<T>();
            return true;
        }

        /// <summary>Deactivates an instance in use and keeps it for reuse.</summary>
        public void RemoveObject(GameObject go)
        {
            if (!active.Remove(go)) return;
            go.SetActive(false);
            free.Push(go);
        }

        public GameObject GetObjectAtIndex(int index) { return active[index]; }

        /// <summary>The number of instances in use (destroyed ones are dropped).</summary>
        public int Count()
        {
            active.RemoveAll(go => go == null);
            return active.Count;
        }
    }
}
