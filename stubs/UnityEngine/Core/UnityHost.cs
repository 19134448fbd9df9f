// Stand-in for Unity (UnityEngine): the host's handle on the engine — the frame loop, scene and resource registration, reset.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time, repeat;
            public bool cancelled;
        }

        // Debug.Log* write to the console when true.
        public static bool LogToConsole = true;

        // When true an exception thrown by game code in a message, coroutine or invoke propagates instead of being logged.
        public static bool RethrowExceptions;

        // Raised once a frame after Update (for frame-driven stand-ins).
        public static event Action Ticked;

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        public static void RunFrame()
        {
            Time.Advance();
            SceneManager.ProcessPending();
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && mb.onEnabled && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    mb.Message("Start");
                }
            Physics.Step(Time.deltaTime);
            if (Time.deltaTime > 0f) Each("FixedUpdate");
            Each("Update");
            Ticked?.Invoke();
            RunInvokes();
            foreach (var c in coroutines.ToArray()) if (c.Ready) c.Step();
            Each("LateUpdate");
            foreach (var c in coroutines.ToArray()) if (c.endOfFrame && !c.done) { c.endOfFrame = false; c.Step(); }
            coroutines.RemoveAll(c => c.done);
            RunDestroys();
            behaviours.RemoveAll(b => b.destroyed);
            Input.EndFrame();
        }

        // Newest first (the game relies on it: a thrown FishBait updates before the scene's FishingManager), only the
        // behaviours started and enabled when the pass begins: one enabled during it is first updated in the next frame.
        static void Each(string message)
        {
            var all = behaviours.FindAll(b => b.started && b.isActiveAndEnabled);
            for (int i = all.Count - 1; i >= 0; i--)
                if (all[i].isActiveAndEnabled) all[i].Message(message);
        }

        static void RunInvokes()
        {
            foreach (var inv in invocations.ToArray())
            {
                if (inv.cancelled || inv.owner.destroyed) { inv.cancelled = true; continue; }
                if (Time.time < inv.time) continue;
                if (inv.repeat >= 0f) inv.time += Math.Max(inv.repeat, Time.deltaTime);
                else inv.cancelled = true;
                inv.owner.CallByName(inv.method, null);
            }
            invocations.RemoveAll(i => i.cancelled);
        }

        static void RunDestroys()
        {
            var due = new List<Object>();
            pendingDestroy.RemoveAll(p =>
            {
                if (p.Value > Time.time) return false;
                due.Add(p.Key);
                return true;
            });
            foreach (var o in due) if (!Object.IsNull(o)) o.DestroyNow();
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : float.MinValue));
        }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static void Unregister(GameObject go) { objects.Remove(go); }

        internal static object Call(object target, MethodInfo mi, object[] args)
        {
            try { return mi.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
        }

        internal static void SendMessageTo(object target, string message)
        {
            var mi = MonoBehaviour.FindMessage(target.GetType(), message);
            if (mi != null) Call(target, mi, null);
        }

        internal static void Report(Exception e)
        {
            if (RethrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
            Debug.LogException(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner && (match == null || match(c))) c.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var i in invocations) if (i.owner == (object)owner && (method == null || i.method == method)) i.cancelled = true;
        }

        // A scene named `name` (build index = registration order); LoadScene calls `build` to create its objects.
        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }

        // What Resources.Load(path) answers.
        public static void RegisterResource(string path, Object obj) { Resources.registry[path] = obj; }

        // A prefab: a GameObject outside every scene (no Awake/Update, not found by Find) to Instantiate or register.
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            objects.Remove(go);
            go.SetAssetTree(true);
            return go;
        }

        // Destroys every object and clears the loop, scenes, resources, input and time (between tests).
        public static void Reset()
        {
            bool rethrow = RethrowExceptions;
            RethrowExceptions = false;
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null)
                    try { go.DestroyNow(); } catch (Exception) { }
            RethrowExceptions = rethrow;
            objects.Clear();
            behaviours.Clear();
            scriptables.Clear();
            coroutines.Clear();
            invocations.Clear();
            pendingDestroy.Clear();
            Resources.registry.Clear();
            SceneManager.ResetAll();
            Input.ResetAll();
            Time.ResetAll();
            Application.isQuitting = false;
        }
    }
}
