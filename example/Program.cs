using System;
using System.Globalization;
using MBEvents;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Wytchwood.Example
{
    // Does the host's part: registers the scenes, boots the game (the scene given, else witchhouse_house), and hands each
    // typed line to the input device (press, axis, wait) or to the game's console.
    public static class Program
    {
        // The Rewired action ids the game's code reads.
        static readonly int[] Actions = { 0, 1, 2, 3, 6, 15, 16, 19, 20, 21, 22, 23, 31, 33, 36, 37, 38, 39, 40, 47, 50, 56, 60, 61, 62, 63, 72, 84, 85, 87,
            102, 103, 104, 105, 106, 107, 109, 110, 113, 114, 115, 116, 117, 118 };

        public static int Main(string[] args)
        {
            UnityHost.LogToConsole = Environment.GetEnvironmentVariable("WYTCHWOOD_LOG") == "1";
            Application.logMessageReceived += (message, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                    Console.Error.WriteLine(type + ": " + message + (type == LogType.Exception ? "\n" + stack : ""));
            };
            MBConsole.LineAdded += (line, color) => Console.WriteLine(line);

            Scenes.Register();
            Scenes.Boot(args.Length > 0 ? args[0] : Scenes.WitchHouse);
            var engine = Engine.Instance;
            if (engine == null)
                return 1;
            Console.WriteLine($"Wytchwood booted: Engine initialised {engine.IsInitialized}, scene {SceneManager.GetActiveScene().name}, player at {Player.Instance.transform.position}; "
                + $"managers: {InteractionManager.Instance.GetType().Name}, {TimeManager.Instance.GetType().Name}, {LootManager.Instance.GetType().Name}, {InventoryManager.Instance.GetType().Name}, {UIManager.Instance.GetType().Name}. Type console commands; 'quit' ends.");

            bool sceneLoaded = false;
            SceneManager.sceneLoaded += (scene, mode) => sceneLoaded = true;
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                int frames = 10;
                if (words.Length > 0 && (words[0] == "press" || words[0] == "axis" || words[0] == "wait"))
                    frames = Drive(words);
                else
                    MBConsole.ExecuteLine(line);
                if (frames < 0)
                {
                    Console.WriteLine($"'{line}' not done: give press <id>, axis <id> <value> or wait <frames>, with an id the game reads: {string.Join(" ", Actions)}");
                    continue;
                }
                UnityHost.RunFrames(frames);
                if (sceneLoaded)
                {
                    sceneLoaded = false;
                    string scene = SceneManager.GetActiveScene().name;
                    for (int i = 0; i < 600 && scene == Scenes.WitchHouse && (Engine.IsTransitioningScene || !engine.IsReady); i++)
                        UnityHost.RunFrame();
                    Console.WriteLine($"Scene {scene} loaded, player at {Player.Instance.transform.position}");
                }
            }
            return 0;
        }

        // The input device's typed form: press <id> holds the button down one frame, axis <id> <value> holds the axis until set
        // again, wait <frames> runs frames. Returns the frames to run next, or -1 when the line doesn't parse or the id is unknown.
        static int Drive(string[] words)
        {
            var input = Rewired.ReInput.players.GetPlayer(0);
            float value = 0f;
            if (words.Length != (words[0] == "axis" ? 3 : 2) || !int.TryParse(words[1], out int n) || (words[0] == "wait" ? n < 0 : Array.IndexOf(Actions, n) < 0)
                || (words.Length == 3 && !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                return -1;
            if (words[0] == "wait")
                return n;
            if (words[0] == "axis")
                input.SetAxis(n, value);
            else
            {
                input.SetButton(n, true);
                UnityHost.RunFrame();
                input.SetButton(n, false);
            }
            return 10;
        }
    }
}
