using System;
using MBEvents;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Wytchwood.Example
{
    // Does the host's part: registers the scenes, boots the game, and hands each typed line to the game's console.
    public static class Program
    {
        public static int Main()
        {
            UnityHost.LogToConsole = Environment.GetEnvironmentVariable("WYTCHWOOD_LOG") == "1";
            Application.logMessageReceived += (message, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                    Console.Error.WriteLine(type + ": " + message + (type == LogType.Exception ? "\n" + stack : ""));
            };
            MBConsole.LineAdded += (line, color) => Console.WriteLine(line);

            Scenes.Register();
            Scenes.Boot();
            var engine = Engine.Instance;
            Console.WriteLine($"Wytchwood booted: Engine initialised {engine.IsInitialized}, scene {engine.CurrentSceneName}, player at {Player.Instance.transform.position}; "
                + $"managers: {InteractionManager.Instance.GetType().Name}, {TimeManager.Instance.GetType().Name}, {LootManager.Instance.GetType().Name}, {InventoryManager.Instance.GetType().Name}, {UIManager.Instance.GetType().Name}. Type console commands; 'quit' ends.");

            bool sceneLoaded = false;
            SceneManager.sceneLoaded += (scene, mode) => sceneLoaded = true;
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                MBConsole.ExecuteLine(line);
                UnityHost.RunFrames(10);
                if (sceneLoaded)
                {
                    sceneLoaded = false;
                    for (int i = 0; i < 600 && (Engine.IsTransitioningScene || !engine.IsReady); i++)
                        UnityHost.RunFrame();
                    Console.WriteLine($"Scene {engine.CurrentSceneName} loaded, player at {Player.Instance.transform.position}");
                }
            }
            return 0;
        }
    }
}
