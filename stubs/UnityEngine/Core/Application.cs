// Stand-in for Unity (UnityEngine): Application, Screen, Cursor and PlayerPrefs (kept in a file under persistentDataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }

    public static class Application
    {
        public static bool isQuitting;

        public static event Action<string, string, LogType> logMessageReceived;
        public static event Action quitting;

        public static bool isPlaying { get { return true; } }

        // WYTCHWOOD_DATA if set, else a folder under the user's local app data; created on demand.
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("WYTCHWOOD_DATA");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Wytchwood");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) { return SceneManagement.SceneUtility.GetBuildIndexByScenePath(levelName) >= 0; }

        /// <summary>
        /// Nothing exits here. The first call raises quitting, sends OnApplicationQuit to
        /// behaviours not yet destroyed and saves PlayerPrefs, and later calls do nothing. Unity's
        /// Quit shuts the player down.
        /// </summary>
        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            quitting?.Invoke();
            foreach (var mb in UnityHost.behaviours.ToArray()) if (!mb.destroyed) mb.Message("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        internal static void RaiseLog(string message, string stack, LogType type) { logMessageReceived?.Invoke(message, stack, type); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080 and can't be set from outside, unlike Unity, which
        /// reports the real window or display size.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length != 3) continue;
                        string key = Unescape(parts[1]), v = Unescape(parts[2]);
                        if (parts[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                        else if (parts[0] == "f") values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                        else values[key] = v;
                    }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Values)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }
    }
}
