// Stand-in for Unity (UnityEngine): the Object base class, cloning (Instantiate) and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int instanceId = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, position, rotation); }

        static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null)
            {
                var copy = (Object)CreateLike(original.GetType());
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Created();
                return copy;
            }
            var clones = new List<GameObject>();
            GameObject root = CloneTree(srcGo, map, clones);
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, kv.Value, map);
                    if (c is Behaviour b) ((Behaviour)kv.Value).enabledRaw = b.enabledRaw;
                }
            root.name = srcGo.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null)
            {
                t.SetParentRaw(parent);
                if (pos.HasValue)
                {
                    t.position = pos.Value;
                    t.rotation = rot.Value;
                }
            }
            else
            {
                t.localPosition = pos ?? srcGo.transform.position;
                t.localRotation = rot ?? srcGo.transform.rotation;
                t.localScale = srcGo.transform.lossyScale;
            }
            root.AdoptScene(parent != null ? parent.gameObject : null);
            foreach (var g in clones) UnityHost.Register(g);
            if (!root.isAsset) root.ActivateTree();
            return map[original] as Object ?? root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<GameObject> clones)
        {
            var go = new GameObject(src, src.name);
            map[src] = go;
            clones.Add(go);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfRaw = src.activeSelf;
            Transform st = src.transform;
            Transform tt = go.transform;
            if (st is RectTransform)
            {
                tt = (Transform)CreateLike(st.GetType());
                go.ReplaceTransform(tt);
                CopyFields(st, tt, map);
            }
            map[st] = tt;
            tt.CopyLocal(st);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var cc = (Component)CreateLike(c.GetType());
                go.AttachRaw(cc);
                map[c] = cc;
            }
            for (int i = 0; i < st.childCount; i++)
            {
                GameObject child = CloneTree(st.GetChild(i).gameObject, map, clones);
                child.transform.SetParentRaw(tt);
            }
            return go;
        }

        internal static object CreateLike(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // Like Unity's serialiser on a new component or asset: a null serialised list, array, UnityEvent or
        // [Serializable] class gets an empty instance.
        internal static void InitSerializedDefaults(object o, int depth = 0)
        {
            foreach (var f in CopyableFields(o.GetType()))
            {
                if (f.GetValue(o) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                Type t = f.FieldType;
                object v = null;
                if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (depth < 7 && t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    v = Activator.CreateInstance(t);
                    InitSerializedDefaults(v, depth + 1);
                }
                if (v != null) f.SetValue(o, v);
            }
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> CopyableFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            // Unlike Unity's serialiser, which copies only public fields and fields marked
            // SerializeField, this also copies private fields without SerializeField; only
            // [NonSerialized] and readonly fields are left out.
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly) list.Add(f);
            fieldCache[type] = list;
            return list;
        }

        // Like Unity's serialisation: Unity objects, values, strings, lists, arrays, dictionaries and [Serializable] classes are
        // copied; other references (events, delegates, caches) keep the value the clone's own constructor gave them.
        static readonly object Keep = new object();

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in CopyableFields(src.GetType()))
            {
                object o = f.GetValue(src), v = CloneValue(o, map);
                if (v != Keep) f.SetValue(dst, v);
                else if (dst.GetType().IsValueType) f.SetValue(dst, o);
            }
        }

        static object Element(object v, Dictionary<object, object> map)
        {
            object c = CloneValue(v, map);
            return c == Keep ? v : c;
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Type || v is MemberInfo) return v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            if (map.TryGetValue(v, out var done)) return done;
            if (t.IsValueType)
            {
                CopyFields(v, v, map);
                return v;
            }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Element(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(Element(e, map));
                return nl;
            }
            // Dictionaries are copied into the clone here, while Unity's serialiser does not
            // serialise Dictionary fields at all.
            if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[e.Key] = Element(e.Value, map);
                return nd;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable))
            {
                object c = CreateLike(t);
                map[v] = c;
                CopyFields(v, c, map);
                return c;
            }
            return Keep;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            UnityHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// allowDestroyingAssets is ignored here, so assets are destroyed at once, while Unity
        /// refuses to destroy an asset and logs an error unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object moves its whole root tree to the DontDestroy scene here, while Unity
            // only warns that DontDestroyOnLoad works for root GameObjects and does nothing.
            if (go != null) go.transform.root.gameObject.SetSceneTree(SceneManagement.SceneManager.DontDestroyScene);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T), false); }

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            var all = FindObjectsOfType(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var all = FindObjectsOfType(typeof(T), includeInactive);
            var r = new T[all.Length];
            Array.Copy(all, r, all.Length);
            return r;
        }

        public static Object[] FindObjectsOfType(Type type) { return FindObjectsOfType(type, false); }

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var r = new List<Object>();
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (var so in UnityHost.scriptables) if (!so.destroyed && type.IsInstanceOfType(so)) r.Add(so);
                return r.ToArray();
            }
            foreach (var go in UnityHost.objects)
            {
                if (go.destroyed || go.isAsset || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                foreach (var c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
            }
            return r.ToArray();
        }
    }
}
