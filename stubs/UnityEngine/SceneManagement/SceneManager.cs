// Stand-in for Unity (UnityEngine.SceneManagement): scenes registered by the host (UnityHost.RegisterScene), loading and unloading.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int handleRaw;

        internal Scene(int handle) { handleRaw = handle; }

        SceneManager.SceneData Data { get { return SceneManager.DataOf(handleRaw); } }

        public string name { get { return Data?.name; } }

        public bool isLoaded { get { return Data != null && Data.loaded; } }

        public GameObject[] GetRootGameObjects()
        {
            var r = new List<GameObject>();
            foreach (var go in UnityHost.objects)
                if (!go.destroyed && !go.isAsset && go.transform.parent == null && go.sceneRaw.handleRaw == handleRaw) r.Add(go);
            return r.ToArray();
        }

        public bool Equals(Scene other) { return handleRaw == other.handleRaw; }
        public override bool Equals(object obj) { return obj is Scene s && s.handleRaw == handleRaw; }
        public override int GetHashCode() { return handleRaw; }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle, buildIndex;
            public string name;
            public bool loaded;
        }

        sealed class Pending
        {
            public AsyncOperation op;
            public int buildIndex;
            public LoadSceneMode mode;
        }

        static readonly List<KeyValuePair<string, Action>> registered = new List<KeyValuePair<string, Action>>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<Pending> pending = new List<Pending>();
        static SceneData dontDestroy;
        static int nextHandle;
        static int active = -1;
        static int loading = -1;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCountInBuildSettings { get { return registered.Count; } }

        public static int sceneCount { get { return loaded.Count; } }

        public static Scene GetSceneAt(int index) { return new Scene(loaded[index].handle); }

        internal static string NameOfBuildIndex(int i) { return i >= 0 && i < registered.Count ? registered[i].Key : null; }

        internal static int BuildIndexOf(string name)
        {
            for (int i = 0; i < registered.Count; i++)
                if (registered[i].Key == name || SceneUtility.GetScenePathByBuildIndex(i) == name) return i;
            return -1;
        }

        internal static SceneData DataOf(int handle)
        {
            if (dontDestroy != null && dontDestroy.handle == handle) return dontDestroy;
            foreach (var d in loaded) if (d.handle == handle) return d;
            return null;
        }

        internal static Scene DontDestroyScene
        {
            get
            {
                if (dontDestroy == null) dontDestroy = new SceneData { handle = ++nextHandle, buildIndex = -1, name = "DontDestroyOnLoad", loaded = true };
                return new Scene(dontDestroy.handle);
            }
        }

        // The scene new objects go to: the one being built, else the active one.
        internal static Scene TargetScene { get { return loading >= 0 ? new Scene(loading) : GetActiveScene(); } }

        internal static void Register(string name, Action build)
        {
            int i = BuildIndexOf(name);
            if (i >= 0) registered[i] = new KeyValuePair<string, Action>(name, build);
            else registered.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static Scene GetActiveScene()
        {
            if (DataOf(active) == null)
            {
                var d = new SceneData { handle = ++nextHandle, buildIndex = -1, name = "Untitled", loaded = true };
                loaded.Add(d);
                active = d.handle;
            }
            return new Scene(active);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = InBuild(sceneName);
            // The whole load, including the registered build action and sceneLoaded, runs inside
            // this call. Unity's LoadScene does not load at once; it completes the load in the
            // next frame.
            if (index >= 0) Load(index, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = InBuild(sceneName);
            if (index < 0) return null;
            var op = new AsyncOperation();
            pending.Add(new Pending { op = op, buildIndex = index, mode = mode });
            return op;
        }

        static int InBuild(string sceneName)
        {
            int index = BuildIndexOf(sceneName);
            if (index < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return index;
        }

        // Called by the frame loop: finishes the queued asynchronous loads whose activation is allowed.
        internal static void ProcessPending()
        {
            foreach (var p in pending.ToArray())
            {
                if (!p.op.allowSceneActivation) continue;
                pending.Remove(p);
                Load(p.buildIndex, p.mode);
                p.op.Finish();
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var d in loaded.ToArray()) Unload(d);
            var data = new SceneData { handle = ++nextHandle, buildIndex = index, name = registered[index].Key, loaded = true };
            loaded.Add(data);
            var scene = new Scene(data.handle);
            if (mode == LoadSceneMode.Single)
            {
                var old = new Scene(active);
                active = data.handle;
                activeSceneChanged?.Invoke(old, scene);
            }
            int before = loading;
            loading = data.handle;
            try { registered[index].Value?.Invoke(); }
            finally { loading = before; }
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(SceneData d)
        {
            var scene = new Scene(d.handle);
            foreach (var go in scene.GetRootGameObjects()) go.DestroyNow();
            d.loaded = false;
            loaded.Remove(d);
            sceneUnloaded?.Invoke(scene);
        }

        internal static void ResetAll()
        {
            registered.Clear();
            loaded.Clear();
            pending.Clear();
            dontDestroy = null;
            active = loading = -1;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            string n = SceneManager.NameOfBuildIndex(buildIndex);
            return n == null ? "" : "Assets/Scenes/" + n + ".unity";
        }

        public static int GetBuildIndexByScenePath(string scenePath) { return SceneManager.BuildIndexOf(scenePath); }
    }
}
