// Stand-in for Unity (UnityEngine): ScriptableObject, a data object with Awake/OnEnable messages.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { UnityHost.scriptables.Add(this); }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Object.CreateLike(type);
            Object.InitSerializedDefaults(so);
            so.Created();
            return so;
        }

        internal void Created()
        {
            UnityHost.SendMessageTo(this, "Awake");
            UnityHost.SendMessageTo(this, "OnEnable");
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            UnityHost.SendMessageTo(this, "OnDisable");
            UnityHost.SendMessageTo(this, "OnDestroy");
            destroyed = true;
        }
    }
}
