// Stand-in for Unity (UnityEngine): GameObject, its components, activation and lookup.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true;
        internal bool isAsset;
        internal Scene sceneRaw;

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws a UnityException when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any integer is stored as the layer here, while Unity accepts only 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(null, name)
        {
            AdoptScene(null);
            UnityHost.Register(this);
        }

        internal GameObject(GameObject unused, string name)
        {
            this.name = name;
            AttachRaw(new Transform());
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfRaw; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset) return false;
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfRaw) return false;
                return true;
            }
        }

        internal void AttachRaw(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        internal void ReplaceTransform(Transform t)
        {
            Transform old = transform;
            t.go = this;
            components[0] = t;
            t.TakeHierarchyFrom(old);
        }

        internal void AdoptScene(GameObject parent)
        {
            if (parent != null) { SetAssetTree(parent.isAsset); SetSceneTree(parent.sceneRaw); }
            else if (!isAsset) SetSceneTree(SceneManager.TargetScene);
        }

        internal void SetSceneTree(Scene s)
        {
            sceneRaw = s;
            foreach (Transform c in transform) c.gameObject.SetSceneTree(s);
        }

        internal void SetAssetTree(bool asset)
        {
            isAsset = asset;
            foreach (Transform c in transform) c.gameObject.SetAssetTree(asset);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && req != componentType && typeof(Component).IsAssignableFrom(req) && GetComponent(req) == null) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(transform)) return transform;
                var nt = (Transform)Object.CreateLike(componentType);
                ReplaceTransform(nt);
                return nt;
            }
            var c = (Component)Object.CreateLike(componentType);
            Object.InitSerializedDefaults(c);
            AttachRaw(c);
            if (activeInHierarchy && c is MonoBehaviour mb) mb.Activate();
            return c;
        }

        // Awake / OnEnable on every component of the active part of this tree (after creation or activation).
        internal void ActivateTree()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) mb.Activate();
            foreach (var t in transform.ChildrenCopy()) t.gameObject.ActivateTree();
        }

        internal void DeactivateTree()
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) mb.Deactivate();
            foreach (var t in transform.ChildrenCopy())
                if (t.gameObject.activeSelfRaw) t.gameObject.DeactivateTree();
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfRaw || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfRaw = value;
            bool now = activeInHierarchy;
            if (now && !was) ActivateTree();
            else if (was && !now) DeactivateTree();
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var t in transform.ChildrenCopy()) t.gameObject.DestroyNow();
            bool active = activeInHierarchy;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) mb.Teardown(active);
            foreach (var c in components) c.destroyed = true;
            transform.SetParentRaw(null);
            destroyed = true;
            UnityHost.Unregister(this);
        }

        internal void RemoveComponent(Component c) { components.Remove(c); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        public T[] GetComponents<T>() { var r = new List<T>(); GetComponents(r); return r.ToArray(); }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in components) if (c is T t) results.Add(t);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform t in transform)
            {
                c = t.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { var r = new List<T>(); GetComponentsInChildren(includeInactive, r); return r.ToArray(); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(includeInactive, results);
        }

        void CollectInChildren<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components) if (c is T t) results.Add(t);
            foreach (Transform ch in transform) ch.gameObject.CollectInChildren(includeInactive, results);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var r = new List<Component>();
            CollectInChildren(includeInactive, r);
            r.RemoveAll(c => !type.IsInstanceOfType(c));
            return r.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (c is T x) r.Add(x);
            return r.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) found |= mb.CallByName(methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in UnityHost.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (slash < 0)
                {
                    if (go.name == first && (!name.StartsWith("/") || go.transform.parent == null)) return go;
                }
                else if (go.name == first && go.transform.parent == null)
                {
                    var t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            if (slash >= 0 && !name.StartsWith("/"))
                foreach (var go in UnityHost.objects)
                {
                    if (go.destroyed || !go.activeInHierarchy || go.name != first) continue;
                    var t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            return null;
        }

        /// <summary>
        /// A tag that no object carries, or that is not defined anywhere, gives null here, while
        /// Unity throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in UnityHost.objects) if (!go.destroyed && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
