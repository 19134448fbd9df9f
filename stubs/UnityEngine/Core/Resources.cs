// Stand-in for Unity (UnityEngine): Resources, answering from what the host registered (UnityHost.RegisterResource).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        static Object As(Object o, Type type)
        {
            if (o == null) return null;
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        public static Object Load(string path) { return registry.TryGetValue(path, out var o) ? o : null; }
        public static Object Load(string path, Type systemTypeInstance) { return As(Load(path), systemTypeInstance); }
        public static T Load<T>(string path) where T : Object { return (T)As(Load(path), typeof(T)); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var r = new List<Object>();
            string prefix = path.TrimEnd('/');
            foreach (var kv in registry)
            {
                if (!(prefix.Length == 0 || kv.Key == prefix || kv.Key.StartsWith(prefix + "/"))) continue;
                var o = As(kv.Value, systemTypeInstance);
                if (o != null) r.Add(o);
            }
            return r.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }

        // Every object of the type, inactive ones included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfType<T>(true); }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }
}
