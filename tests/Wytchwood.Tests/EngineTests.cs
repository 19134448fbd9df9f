/*
 * Boots the game in a hosted Unity run and checks the engine's behaviour: each fact starts a scene
 * through the GameTest helpers, drives it with console lines, button presses and stepped frames,
 * then checks scenes, focus, files and component state. Every test gets two lists, one of error
 * and exception log messages and one of console output lines. The constructor subscribes to both
 * sources and Dispose unsubscribes, so a test can search what it printed. NewGame, Restart and
 * RunUntilReady chain together: a game is started and saved, the host is reset, and the main menu
 * boots again over the same data folder, so the second run reads what the first wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MBEvents;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Wytchwood.Example;
using Xunit;

namespace Wytchwood.Tests
{
    // Jobs 1-9 and 38: boot, console, menus, save slots, save/load, preferences, scene change, input, UI focus, pause menu.
    public class EngineTests : GameTest
    {
        /// <summary>
        /// Holds only Error and Exception messages from Unity's log. Tests assert it is empty,
        /// search it for one message, or clear it just before the step whose error they expect.
        /// </summary>
        readonly List<string> errors = new List<string>();
        /// <summary>
        /// Every line MBConsole adds, in arrival order, with the colour dropped; console output is
        /// checked by exact string match against this list.
        /// </summary>
        readonly List<string> lines = new List<string>();

        /// <summary>
        /// xUnit builds a new instance for each fact, so each test starts with empty lists and its
        /// own pair of handlers.
        /// </summary>
        public EngineTests()
        {
            Application.logMessageReceived += OnLog;
            MBConsole.LineAdded += OnLine;
        }

        /// <summary>
        /// Both events are static, so the handlers must be detached first; otherwise a disposed
        /// test instance would keep collecting messages logged by later tests.
        /// </summary>
        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            MBConsole.LineAdded -= OnLine;
            base.Dispose();
        }

        void OnLog(string message, string stack, LogType type)
        {
            // Log, Warning and Assert messages are ignored, so only real failures make the errors
            // list non-empty.
            if (type == LogType.Error || type == LogType.Exception)
                errors.Add(message);
        }

        void OnLine(string line, Color color)
        {
            lines.Add(line);
        }

        [Fact]
        public void Boot_LoadsSettingsAddsManagersFillsMapsSpawnsPlayerAndRegistersCommands()
        {
            Boot();

            var engine = Engine.Instance;
            Assert.True(engine.IsReady);
            Assert.NotNull(engine.PlayerSettings);
            Assert.NotNull(engine.GetComponent<InteractionManager>());
            Assert.NotNull(engine.GetComponent<TimeManager>());
            Assert.NotNull(engine.GetComponent<LootManager>());
            Assert.NotNull(engine.GetComponent<InventoryManager>());
            // The first spawnable prefab's InventoryItem is the same object stored under
            // "item_ing_twig", so the Items map holds prefab components rather than scene
            // instances.
            Assert.Same(engine.SpawnablePrefabs[0].GetComponent<InventoryItem>(), Engine.Items["item_ing_twig"]);
            Assert.True(Engine.ItemsDisplayName.ContainsKey("FireflyLantern"));
            Assert.True(Engine.Quests.ContainsKey("QuestGoat"));
            Assert.True(Engine.Objectives.ContainsKey("Obj_FindGoat"));
            Assert.True(Engine.Keywords.ContainsKey("Player") && Engine.Keywords.ContainsKey("Flying"));
            Assert.True(Player.Instance.gameObject.activeInHierarchy);
            // The witch house spawn point is (2, 0, 3); the New Game test checks the same position
            // after coming through the menu.
            Assert.Equal(new Vector3(2f, 0f, 3f), Player.Instance.transform.position);
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
            // A save from the console must produce a file at the path SaveManager reports as the
            // last save.
            MBConsole.ExecuteLine("console_Save");
            Assert.True(File.Exists(SaveManager.Instance.GetLastSaveGamePath()));
            Assert.Empty(errors);
        }

        [Fact]
        public void Console_TypedLineRunsRegisteredCommandWithParsedArgumentsAndReportsBadInput()
        {
            Boot();

            MBConsole.ExecuteLine("cheatGodMode");
            // The item is named by its display name "Twig", while the count below matches spawned
            // objects by their internal name.
            MBConsole.ExecuteLine("console_SpawnItem Twig");
            // A zoom level of 2 is above the 0-1 range, so the command clamps it to 1 and prints
            // the clamping line checked below.
            MBConsole.ExecuteLine("console_SetFarCam true 2");
            // "maybe" does not parse as a Boolean, so the console reports the bad argument instead
            // of running the command.
            MBConsole.ExecuteLine("console_SetFarCam maybe 0.5");
            // With the argument missing, the console prints the usage line built from the
            // parameter's type and name and spawns nothing.
            MBConsole.ExecuteLine("console_SpawnItem");
            MBConsole.ExecuteLine("nosuch 1");

            // StartsWith is used because Unity appends "(Clone)" to instantiated objects' names.
            Assert.Equal(3, Array.FindAll(UnityEngine.Object.FindObjectsOfType<InventoryItem>(), i => i.name.StartsWith("item_ing_twig")).Length);
            Assert.Contains("cheatGodMode = True", lines);
            Assert.Contains("Zoom Level outside bounds (0-1). Clamping to 1", lines);
            Assert.Contains("console_SetFarCam: 'maybe' is not a Boolean (toggle)", lines);
            Assert.Contains("Usage: console_SpawnItem <String item>", lines);
            Assert.Contains("Unknown command: nosuch", lines);

            MBConsole.ExecuteLine("console_ToggleFPS");
            // The FPS text is only written during a frame, so one frame must run before its suffix
            // is checked.
            UnityHost.RunFrame();
            Assert.EndsWith(" FPS", UIManager.Instance.DisplayFPS.display_Text.text);
            // The second toggle switches the FPS display off again, so it does not affect the
            // checks that follow.
            MBConsole.ExecuteLine("console_ToggleFPS");
            MBConsole.ExecuteLine("console_HidePrompts true");
            Assert.False(UIGame.Instance.InventoryPrompt.GetComponent<InputPrompt>().promptImage.enabled);

            // Once the camera has settled above the witch, an effect at her is on screen and made.
            UnityHost.RunFrames(60);
            MBConsole.ExecuteLine("console_PFX itemsparkle");
            var sparkle = Engine.ParticleEffects["itemsparkle"].gameObject;
            // Exactly one effect instance must exist, made from the registered sparkle prefab and
            // placed at the witch's position.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<ParticleEffectSettings>(), p => p.prefab == sparkle && p.transform.position == Wytch.transform.position);
        }

        /// <summary>
        /// Each call appends the object's name and the method to a shared log, so the order of
        /// calls across several instances can be read afterwards.
        /// </summary>
        class Listener : MonoBehaviour
        {
            public List<string> Log;

            public void A() { Log.Add(name + ".A"); }

            /// <summary>
            /// The attribute marks this handler to run ahead of the event's other listeners.
            /// </summary>
            [EventAttributeRunFirst]
            public void First() { Log.Add(name + ".First"); }
        }

        [Fact]
        public void MBEvent_RunsListenersInOrderRunFirstAheadAndSkipsDisabledTargets()
        {
            var log = new List<string>();
            Listener Make(string name)
            {
                var l = new GameObject(name).AddComponent<Listener>();
                l.Log = log;
                return l;
            }
            var one = Make("one");
            var two = Make("two");
            var off = Make("off");
            // one.A is added twice and off is disabled only after it is added, so the run must
            // handle duplicates and check enabled state at call time rather than when listeners
            // are added.
            var ev = new MBEvent();
            ev.AddListener(one.A);
            ev.AddListener(off.A);
            ev.AddListener(two.A);
            ev.AddListener(two.First);
            ev.AddListener(one.A);
            off.enabled = false;

            ev.Run();
            ev.RemoveListener(two.A);
            ev.Run();

            // Trace: the first run calls two.First ahead of the rest, then one.A once despite the
            // duplicate, skips disabled off, then two.A. The second run, after two.A is removed,
            // gives two.First and one.A.
            Assert.Equal(new[] { "two.First", "one.A", "two.A", "two.First", "one.A" }, log);
        }

        static void RunUntilReady()
        {
            // Steps frames until the engine is ready and no scene transition is in progress, up to
            // 600 frames. If the cap is reached it returns quietly, and the caller's next
            // assertions report the state.
            for (int i = 0; i < 600 && !(Engine.Instance.IsReady && !Engine.IsTransitioningScene); i++)
                UnityHost.RunFrame();
        }

        // A fresh run of the program: everything reset, then the main menu booted with the same data folder.
        static MainMenuV2 Restart()
        {
            ResetHost();
            Boot(Scenes.MainMenu);
            // Callers use the returned menu to check button visibility or to navigate it.
            return MainMenu();
        }

        // New Game chosen from the main menu (the first free slot), played until the witch house is ready.
        static void NewGame()
        {
            Boot(Scenes.MainMenu);
            MainMenu();
            // One step down from the first selection reaches New Game; in an empty data folder
            // Continue and Load Game are hidden, as the main menu test asserts.
            Press(ActionID.UISelectDown);
            Press(ActionID.UIConfirm);
            RunUntilReady();
        }

        // The places of the twigs lying in the scene, in order.
        static List<Vector3> Twigs()
        {
            // Positions are sorted by x, so two calls can be compared with Equal no matter which
            // order FindObjectsOfType returns the objects in.
            return UnityEngine.Object.FindObjectsOfType<InventoryItem>().Where(i => i.name == "item_ing_twig").Select(i => i.transform.position).OrderBy(p => p.x).ToList();
        }

        static string SlotPath(int slot)
        {
            // Example: slot 1 gives persistentDataPath/DirectoryName/SaveFileName1.sav, which lets
            // tests create, corrupt or check a slot file directly.
            return Path.Combine(Application.persistentDataPath, SaveManager.DirectoryName, SaveManager.SaveFileName + slot + ".sav");
        }

        [Fact]
        public void MainMenu_NewGameFromMenuCreatesSlotZeroAndEntersWitchHouse()
        {
            Boot(Scenes.MainMenu);
            var menu = MainMenu();
            // The data folder is fresh and holds no saves, so Continue and Load Game stay hidden.
            Assert.False(menu.continueButton.gameObject.activeSelf);
            Assert.False(menu.loadGameButton.gameObject.activeSelf);

            Press(ActionID.UISelectDown);
            Press(ActionID.UIConfirm);
            RunUntilReady();

            Assert.Equal(Scenes.WitchHouse, SceneManager.GetActiveScene().name);
            // Slot 0 is the first free slot, so a new game in an empty folder takes it.
            Assert.Equal(0, PreferencesManager.Data.GameSlot);
            Assert.True(Player.Instance.gameObject.activeInHierarchy);
            Assert.Equal(new Vector3(2f, 0f, 3f), Player.Instance.transform.position);
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
            // Any console line containing "FAILED" would signal a read or write failure during the
            // new game.
            Assert.DoesNotContain(lines, l => l.Contains("FAILED"));
        }

        [Fact]
        public void SaveAndLoad_ContinueRestoresItemsQuestTimeAndTheChickensPlaceInAFreshRun()
        {
            NewGame();
            InventoryManager.Instance.AddItem(Wytch.Inventory, "item_ing_mushroom", 3);
            Engine.Quests["QuestGoat"].SetAdded();
            Engine.Objectives["Obj_FindGoat"].SetComplete();
            TimeManager.Instance.Day = 4;
            TimeManager.Instance.Time = 120f;
            // The dropped twig lies at (0, 0, 5); the 60 frames let loot settle before the twig
            // positions are recorded for comparison after loading.
            LootManager.Instance.Drop(new Vector3(0f, 0f, 5f), Engine.Items["item_ing_twig"].gameObject);
            UnityHost.RunFrames(60);
            var twigs = Twigs();
            // Warp moves the chicken's agent at once, so its saved position is known exactly.
            UnityEngine.Object.FindObjectOfType<Chicken>().NavMeshAgent.Warp(new Vector3(1f, 0f, -4f));
            MBConsole.ExecuteLine("console_Save");
            Assert.True(File.Exists(SlotPath(PreferencesManager.Data.GameSlot)));

            var menu = Restart();
            // The reset must clear the quest flag; otherwise the later check could pass without
            // anything being read from the save.
            Assert.False(Engine.Quests["QuestGoat"].GameSet_Added);
            Assert.True(menu.continueButton.gameObject.activeSelf);
            // With a save present, Continue is visible and receives this confirm.
            Press(ActionID.UIConfirm);
            RunUntilReady();

            // The joined error messages become the failure text, so a failed load shows why.
            Assert.True(Scenes.WitchHouse == SceneManager.GetActiveScene().name, string.Join("|", errors));
            Assert.Equal(3, Count(Wytch.Inventory, "item_ing_mushroom"));
            Assert.Equal(twigs, Twigs());
            Assert.InRange(Vector3.Distance(new Vector3(1f, 0f, -4f), UnityEngine.Object.FindObjectOfType<Chicken>().transform.position), 0f, 0.1f);
            Assert.True(Engine.Quests["QuestGoat"].GameSet_Added);
            Assert.True(Engine.Objectives["Obj_FindGoat"].GameSet_Completed);
            Assert.Same(Engine.Quests["QuestGoat"], Engine.Instance.CurrentQuest);
            Assert.Equal(4, TimeManager.Instance.Day);
            // Frames run after loading, so the restored clock may have moved a little past the
            // saved 120.
            Assert.InRange(TimeManager.Instance.Time, 120f, 125f);
        }

        [Fact]
        public void SaveSlots_MissingOrCorruptSlotIsReportedNotThrown()
        {
            // The folder is created before the write, because WriteAllText does not create missing
            // directories.
            Directory.CreateDirectory(Path.GetDirectoryName(SlotPath(1)));
            File.WriteAllText(SlotPath(1), "{ not json");
            Boot(Scenes.MainMenu);
            var menu = MainMenu();

            // Slot 2 has no file, so reading it yields null instead of throwing.
            Assert.Null(SaveManager.Instance.GetGameDataFromSlot(2));
            menu.fileSelector.RetrieveGameDataInfo();
            Assert.True(menu.fileSelector.gameDataInfo[1].UnableToRead);
            // A missing slot is not marked unreadable; only the corrupt slot 1 is.
            Assert.False(menu.fileSelector.gameDataInfo[2].UnableToRead);
            // Earlier boot errors are cleared so the next check sees only what the confirm logs.
            errors.Clear();
            Press(ActionID.UIConfirm);
            Assert.Contains("No GameData Slot", errors);
            // After the failed selection the menu buttons stay active, so the player can pick
            // again.
            Assert.True(menu.menuButtonGroup.isActive);

            // Loading the corrupt slot logs the failure with its full path and leaves the main
            // menu as the active scene.
            menu.fileSelector.LoadData(1);
            UnityHost.RunFrames(10);
            Assert.Contains("Game data FAILED to read from: " + SlotPath(1), errors);
            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void Pause_PauseButtonStopsTimeResumeReturnsToGameExitSavesAndQuitsToMenu()
        {
            Boot(wakeUp: true);
            var menu = UIManager.Instance.MenuLayer;

            Press(50);
            Assert.Equal(Focus.MENU, UIManager.Instance.Focus);
            Assert.Equal(0f, Time.timeScale);
            UnityHost.RunFrames(30);
            // Settings changed in play and closed in a fresh data folder keep the preferences.
            Select(menu.menuButtonGroup, () => menu.currentSelectionIndex, menu.settingsButton);
            Press(ActionID.UIConfirm);
            Select(menu.MainMenuSettings.settingsButtonGroup, () => menu.currentSelectionIndex, menu.MainMenuSettings.dialogSpeedButton);
            Press(ActionID.UISelectRight);
            Press(ActionID.UICancel);
            // Closing the settings writes the preferences file, and one step right has raised the
            // text speed to 1.5.
            Assert.Contains("\"TextSpeed\": 1.5", File.ReadAllText(Path.Combine(Application.persistentDataPath, SaveManager.DirectoryName, PreferencesManager.FileName)));
            Select(menu.menuButtonGroup, () => menu.currentSelectionIndex, menu.resumeButton);
            Press(ActionID.UIConfirm);
            UnityHost.RunFrames(30);
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
            Assert.Equal(1f, Time.timeScale);

            // The path is taken before exiting, and no file exists yet, so the file checked at the
            // end can only come from the exit.
            string save = SaveManager.Instance.GetLastSaveGamePath();
            Assert.False(File.Exists(save));
            Press(50);
            UnityHost.RunFrames(30);
            Select(menu.menuButtonGroup, () => menu.currentSelectionIndex, menu.exitButton);
            Press(ActionID.UIConfirm);
            // 200 frames give the exit's save and the scene change back to the main menu time to
            // finish.
            UnityHost.RunFrames(200);
            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
            Assert.True(File.Exists(save));
        }

        [Fact]
        public void Settings_SwayAndTextSpeedChangedInMenuAreKeptAcrossRuns()
        {
            var menu = OpenSettings();
            var settings = menu.MainMenuSettings;
            Select(settings.settingsButtonGroup, () => menu.currentSelectionIndex, settings.cameraSwayButton);
            // Confirm on the sway button toggles camera sway off, as the check after the restart
            // shows.
            Press(ActionID.UIConfirm);
            Select(settings.settingsButtonGroup, () => menu.currentSelectionIndex, settings.dialogSpeedButton);
            Press(ActionID.UISelectRight);
            // One step right raises the dialog speed from 100% to 150%, which is stored as 1.5
            // below.
            Assert.Equal("Dialog Speed: 150%", settings.dialogSpeedButton.label.text);
            Press(ActionID.UICancel);
            Assert.True(menu.menuButtonGroup.isActive);

            // Restart rereads the preferences file, so both values must come from disk.
            Restart();
            Assert.False(PreferencesManager.Data.CameraSway);
            Assert.Equal(1.5f, PreferencesManager.Data.TextSpeed);
        }

        [Fact]
        public void Input_MoveAxisDrivesPlayerInGameOnlyAndButtonsRouteToFocusedLayer()
        {
            Boot(wakeUp: true);
            var start = Player.Instance.transform.position;
            int confirms = 0;
            // Counts confirm events routed through UIManager, which reach the UI only when it
            // accepts input.
            UIManager.Instance.Event_InputConfirm.AddListener(() => confirms++);

            // Axis 0 at full value should give a move direction of exactly Vector2.right; the
            // message shows the fade, focus, input enabled state and raw axis if it does not.
            Input0.SetAxis(0, 1f);
            UnityHost.RunFrames(30);
            Assert.True(Vector2.right == PlayerInput.Instance.MoveDirection, $"{Engine.Instance.FadingInScene} {UIManager.Instance.Focus} {PlayerInput.Instance.enabled} {PlayerInput.Instance.rwPlayer.GetAxis(0)}");
            Assert.True(Player.Instance.transform.position.x > start.x + 0.5f);
            Press(ActionID.UIConfirm);
            // While the game has focus, a confirm press does not reach the UI event.
            Assert.Equal(0, confirms);

            UIManager.Instance.SetFocus(Focus.MENU);
            UnityHost.RunFrames(2);
            Assert.Equal(Vector2.zero, PlayerInput.Instance.MoveDirection);
            // Even with the menu focused, confirm is not counted while the axis is still held; it
            // arrives only after the axis is released and a frame has run.
            Press(ActionID.UIConfirm);
            Assert.Equal(0, confirms);
            Input0.SetAxis(0, 0f);
            UnityHost.RunFrame();
            Press(ActionID.UIConfirm);
            Assert.Equal(1, confirms);
        }

        [Fact]
        public void Focus_SetFocusMovesFocusBetweenLayersAndSwitchesControllerMaps()
        {
            Boot();
            var game = UIManager.Instance.GameLayer;
            var container = UIManager.Instance.MenuLayer;
            bool gameLost = false, containerGained = false;
            game.Event_OnLoseFocus.AddListener(() => gameLost = true);
            container.Event_OnGainFocus.AddListener(() => containerGained = true);
            var maps = PlayerInput.Instance.rwPlayer.controllers.maps;
            // A copy is taken of the categories enabled in game, so the later checks compare
            // against that state rather than the live set.
            var inGame = new HashSet<string>(maps.enabledCategories);

            UIManager.Instance.SetFocus(Focus.MENU);

            Assert.True(gameLost && containerGained);
            Assert.Same(container, UIManager.Instance.CurrentLayer);
            Assert.False(maps.allEnabled);
            Assert.NotEqual(inGame, maps.enabledCategories);
            // Returning to the previous layer restores exactly the map categories that were
            // enabled in game.
            UIManager.Instance.SetFocusToPrevious();
            Assert.Same(game, UIManager.Instance.CurrentLayer);
            Assert.Equal(inGame, maps.enabledCategories);
        }

        [Fact]
        public void SceneChange_ExitAutosavesAndPlacesPlayerAtNamedEntrance()
        {
            Boot(wakeUp: true);
            string save = SaveManager.Instance.GetLastSaveGamePath();
            Assert.False(File.Exists(save));
            // Two entrances are built in the registered scene, but only "gate" is moved to (10, 0,
            // 5), so the player's final position shows the named entrance was chosen.
            UnityHost.RegisterScene("forest", () =>
            {
                new GameObject("gate").AddComponent<TransitionEntrance>().EntranceName = "gate";
                GameObject.Find("gate").transform.position = new Vector3(10f, 0f, 5f);
                new GameObject("other").AddComponent<TransitionEntrance>().EntranceName = "other";
            });
            // The scene's data object is named after the scene and placed under the
            // GameDataInitializer, with SceneProperties and MapInformation children.
            var data = new GameObject("forest");
            data.transform.SetParent(Engine.Instance.GameDataInitializer.transform);
            new GameObject("scene").AddComponent<SceneProperties>().transform.SetParent(data.transform);
            new GameObject("map").AddComponent<MapInformation>().transform.SetParent(data.transform);
            var exit = new GameObject("exit").AddComponent<TransitionExit>();
            exit.SceneName = "forest";
            exit.EntranceName = "gate";

            // Interact returns true when the exit accepts the player; the 40 frames and the wait
            // below then let the transition and the autosave finish.
            Assert.True(exit.Interact(Player.Instance.gameObject));
            UnityHost.RunFrames(40);
            RunUntilReady();

            Assert.True("forest" == Engine.Instance.CurrentSceneName, string.Join("|", errors));
            Assert.Equal(new Vector3(10f, 0f, 5f), Player.Instance.transform.position);
            Assert.True(File.Exists(save));
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
        }

        [Fact]
        public void LoadGame_SlotPanelListsSlotsAndTheConfirmedSlotIsLoaded()
        {
            NewGame();
            TimeManager.Instance.Day = 3;
            MBConsole.ExecuteLine("console_Save");

            var menu = Restart();
            var files = menu.fileSelector;
            Select(menu.menuButtonGroup, () => menu.currentSelectionIndex, menu.loadGameButton);
            Press(ActionID.UIConfirm);
            Assert.True(files.inFocus);
            // slot1 shows the save just made, which has no quest; slot2 is empty and cannot be
            // chosen.
            Assert.Equal("No Current Quest", files.slot1.questTitleGUI.text);
            Assert.Equal("No Data", files.slot2.questTitleGUI.text);
            Assert.False(files.slot2.isInteractable);
            // Confirming a slot opens a confirmation panel, and the option one step down is the
            // one that goes ahead with the load.
            Press(ActionID.UIConfirm);
            Assert.True(files.confirmationPanel.inFocus);
            Press(ActionID.UISelectDown);
            Press(ActionID.UIConfirm);
            RunUntilReady();

            Assert.Equal(Scenes.WitchHouse, SceneManager.GetActiveScene().name);
            // The first panel slot maps to game slot 0, where NewGame saved.
            Assert.Equal(0, PreferencesManager.Data.GameSlot);
            Assert.Equal(3, TimeManager.Instance.Day);
        }

        [Fact]
        public void Hud_DamageDropsHealthPipsAndHealingBringsThemBack()
        {
            Boot(wakeUp: true);
            var pips = UIManager.Instance.GameLayer.HealthBar.pips;
            // Counts the Image components under the pip container, leaving out the container's own
            // image, so only the pips shown are counted.
            int Shown() => Array.FindAll(pips.GetComponentsInChildren<UnityEngine.UI.Image>(), p => p.transform != pips).Length;

            PlayerCharacter.Instance.TakeDamage(2);
            UnityHost.RunFrames(60);
            // Two damage leaves three pips; healing one brings it to four.
            Assert.Equal(3, Shown());
            PlayerCharacter.Instance.AddHealth(1);
            UnityHost.RunFrames(60);
            Assert.Equal(4, Shown());

            var ping = UIManager.Instance.GameLayer.GrimoireNotification.gameObject;
            void OpenAndCloseSack()
            {
                // Opening and closing the inventory makes the grimoire notification update, with
                // two frames for the inventory to open before cancel closes it.
                UIGame.Instance.UIEvent_Inventory();
                UnityHost.RunFrames(2);
                UIManager.Instance.Event_InputCancel.Run();
            }
            PlayerCharacter.Instance.DiscoveredRecipes.Add("item_tool_fireflyLamp");
            OpenAndCloseSack();
            // A recipe that is discovered but not yet viewed keeps the notification shown; once it
            // is marked viewed, the next open and close hides it.
            Assert.True(ping.activeSelf);
            PlayerCharacter.Instance.ViewedRecipes.Add("item_tool_fireflyLamp");
            OpenAndCloseSack();
            Assert.False(ping.activeSelf);
        }

        [Fact]
        public void Popup_TargetedEntityShowingItsNameGetsANamePopupRemovedWhenTargetIsLost()
        {
            Boot();
            var sign = new GameObject("Sign").AddComponent<Entity>();
            sign.DisplayName = "Old Sign";

            // Targeting the entity creates a popup whose text is the entity's display name.
            Player.Instance.Event_TargetEntityChanged.Run(sign);
            var popup = UnityEngine.Object.FindObjectOfType<Popup>();
            Assert.Equal("Old Sign", popup.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            Player.Instance.Event_TargetEntityChanged.Run(null);
            UnityHost.RunFrame();
            // Unity destroys objects at the end of a frame, hence the frame above; == is used
            // because Unity's overloaded equality treats a destroyed object as null.
            Assert.True(popup == null);
        }

        [Fact]
        public void Cursor_HiddenWhenAGamepadIsUsedAndShownAgainForKeyboardAndMouseWhichMovesIt()
        {
            Boot(wakeUp: true);
            var cursor = CursorManager.Instance.cursor.gameObject;
            Assert.True(cursor.activeSelf);

            var pad = ReInput.ConnectJoystick("Pad", Guid.NewGuid());
            // Input on the connected pad switches the input mode to Gamepad and hides the cursor;
            // the same axis on the default controller brings the cursor back.
            Input0.SetAxis(15, 1f, pad);
            UnityHost.RunFrames(2);
            Assert.Equal(InputMode.Gamepad, PlayerInput.CurrentInputMode);
            Assert.False(cursor.activeSelf);
            Input0.SetAxis(15, 0f, pad);
            Input0.SetAxis(15, 1f);
            UnityHost.RunFrames(2);
            Assert.True(cursor.activeSelf);

            Input.mousePosition = new Vector3(1440f, 810f, 0f);
            UnityHost.RunFrame();
            // Example: a mouse at (1440, 810) puts the cursor at (480, 270), one third of each
            // pixel coordinate, while GetCursorPosition returns the raw screen position.
            Assert.Equal(new Vector2(480f, 270f), CursorManager.Instance.cursor.anchoredPosition);
            Assert.Equal(new Vector2(1440f, 810f), CursorManager.GetCursorPosition());
        }

        [Fact]
        public void Disclaimer_FadesMessagesThenLoadsMainMenu()
        {
            Boot(Scenes.Disclaimer);

            // After 120 frames the disclaimer is still showing; by 360 frames in total it has
            // loaded the main menu.
            UnityHost.RunFrames(120);
            Assert.Equal(Scenes.Disclaimer, SceneManager.GetActiveScene().name);
            UnityHost.RunFrames(240);
            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        }
    }
}
