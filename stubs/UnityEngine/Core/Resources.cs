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
        public static T Load<T>(string path) where T : Object { return (T)As(Load(path), typeof(T)); }

        // Every object of the type, inactive ones included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindObjectsOfType<T>(true); }
    }
}
