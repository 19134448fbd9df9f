using System;
using System.IO;
using BehaviorFramework;
using UnityEngine;
using UnityEngine.AI;
using Wytchwood.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wytchwood.Tests
{
    // Each test starts on a fresh engine: no objects or scenes, time at zero, its own data folder.
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Each test gets its own folder, so a save written by one test is never read by the next.
        /// </summary>
        protected readonly string DataPath;

        protected GameTest()
        {
            // Resetting here as well as in Dispose means a test still starts clean if an earlier
            // test failed before its Dispose ran.
            ResetHost();
            // The "N" format gives 32 hex digits with no dashes, so each test run gets a new
            // folder name.
            DataPath = Path.Combine(Path.GetTempPath(), "wytchwood-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("WYTCHWOOD_DATA", DataPath);
            UnityHost.LogToConsole = false;
            UnityHost.RethrowExceptions = true;
        }

        public virtual void Dispose()
        {
            ResetHost();
        }

        protected static PlayerCharacter Wytch => PlayerCharacter.Instance;

        protected static Rewired.Player Input0 => Rewired.ReInput.players.GetPlayer(0);

        // Registers the example's scenes and boots one; with wakeUp, runs on until the witch has woken up and has control.
        protected static void Boot(string scene = Scenes.WitchHouse, bool wakeUp = false)
        {
            Scenes.Register();
            Scenes.Boot(scene);
            // Without wakeUp the loop never runs. With it, the loop runs until the scene has faded
            // in, input is on and the post-wake movement stall has passed. After 600 frames it
            // gives up without failing, so a later assertion shows the fault.
            for (int i = 0; wakeUp && i < 600 && (Engine.Instance.FadingInScene || !PlayerInput.Instance.enabled || Time.time < Wytch.StallMovementUntil); i++)
                UnityHost.RunFrame();
        }

        // A button press over one frame, then the given frames for its effect.
        protected static void Press(int action, int frames = 1)
        {
            // The button is held for exactly one frame and then released, so it reads as a single
            // press and not a held button.
            Input0.SetButton(action, true);
            UnityHost.RunFrame();
            Input0.SetButton(action, false);
            UnityHost.RunFrames(frames);
        }

        // The MainMenu scene's menu, once revealed.
        protected static MainMenuV2 MainMenu()
        {
            // 300 frames are allowed for the menu's reveal before it is looked up.
            UnityHost.RunFrames(300);
            return UnityEngine.Object.FindObjectOfType<MainMenuV2>();
        }

        // Presses menu down until the group's selection is the button.
        protected static void Select(UIButtonGroup group, Func<int> index, UIButton button)
        {
            // The index is read through a delegate so it is fresh after each press. At most 20
            // presses are made, and then the assertion below fails if the button was never
            // reached.
            for (int i = 0; i < 20 && group.Buttons[index()] != button; i++)
                Press(Rewired.ActionID.UISelectDown);
            Assert.Same(button, group.Buttons[index()]);
        }

        // The MainMenu scene booted, its menu revealed and its Settings chosen.
        protected static MainMenuV2 OpenSettings()
        {
            Boot(Scenes.MainMenu);
            var menu = MainMenu();
            Select(menu.menuButtonGroup, () => menu.currentSelectionIndex, menu.settingsButton);
            Press(Rewired.ActionID.UIConfirm);
            return menu;
        }

        protected static int Count(Inventory inventory, string item) => InventoryManager.Instance.GetItemCountByName(inventory, item);

        // An item prefab registered with the engine as the boot registers items.
        protected static InventoryItem NewItem(string name, bool ingredient = false)
        {
            var go = UnityHost.CreatePrefab(name);
            go.AddComponent<Entity>().DisplayName = name;
            var item = go.AddComponent<InventoryItem>();
            item.IsIngredient = ingredient;
            item.MaxStack = 99;
            // Registering under the same name replaces any item already there.
            Engine.Items[name] = item;
            return item;
        }

        // A spell item whose SpellAction applies the effect for the given seconds.
        protected static SpellAction SpellItem(string name, SpellEffects effect, float duration)
        {
            var action = NewItem(name).gameObject.AddComponent<Spell>().gameObject.AddComponent<SpellAction>();
            action.spellEffectProperty = ScriptableObject.CreateInstance<SpellEffectProperties>();
            action.spellEffectProperty.spellProperties.effectToApply = effect;
            action.spellEffectProperty.spellProperties.duration = duration;
            return action;
        }

        // A creature as its prefab would be: entity, nav agent, collider, the character, a four-sided spine body, optional AI JSON.
        protected static T Creature<T>(Vector3 at, string behaviours = null) where T : Character
        {
            var go = new GameObject(typeof(T).Name);
            // The object stays inactive while its parts are added. Their Awake and OnEnable then
            // run only at SetActive(true), after every component and property below is set.
            go.SetActive(false);
            go.transform.position = at;
            go.AddComponent<Entity>().DisplayName = typeof(T).Name;
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<SphereCollider>().radius = 0.5f;
            var character = go.AddComponent<T>();
            character.CharacterProperties = ScriptableObject.CreateInstance<CharacterProperties>();
            Scenes.AddSkeleton(go, AnimationSideCount.FourSided, new[] { "front", "back" }, "idle", "walk", "run", "death", "sleep", "cast", "attack", "warn", "eat");
            if (behaviours != null)
                go.AddComponent<UtilityTreeController>().SerializedBehaviors = behaviours;
            go.SetActive(true);
            return character;
        }

        protected static void ResetHost()
        {
            UnityHost.Reset();
            // A fixed seed makes random results repeat from run to run.
            UnityEngine.Random.InitState(0);
            DG.Tweening.DOTween.KillAll();
            Rewired.ReInput.Reset();
            I2.Loc.LocalizationManager.Reset();
            UnityEngine.AI.NavMesh.ClearAreas();
            // These private statics are cleared so that no language source and no god mode carry
            // over into the next test.
            typeof(Wytchwood.WytchLocalize).GetField("_languageSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            typeof(Wytchwood.PlayerCharacter).GetField("cheatGodMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        }
    }
}
