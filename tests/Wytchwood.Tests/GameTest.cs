using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wytchwood.Tests
{
    // Each test starts on a fresh engine: no objects or scenes, time at zero, its own data folder.
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath;

        protected GameTest()
        {
            ResetHost();
            DataPath = Path.Combine(Path.GetTempPath(), "wytchwood-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("WYTCHWOOD_DATA", DataPath);
            UnityHost.LogToConsole = false;
            UnityHost.RethrowExceptions = true;
        }

        public virtual void Dispose()
        {
            ResetHost();
        }

        static void ResetHost()
        {
            UnityHost.Reset();
            UnityEngine.Random.InitState(0);
            DG.Tweening.DOTween.KillAll();
            Rewired.ReInput.Reset();
            I2.Loc.LocalizationManager.Reset();
            UnityEngine.AI.NavMesh.ClearAreas();
            typeof(Wytchwood.WytchLocalize).GetField("_languageSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            typeof(Wytchwood.PlayerCharacter).GetField("cheatGodMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        }
    }
}
