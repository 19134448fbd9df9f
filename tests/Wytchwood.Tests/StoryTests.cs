/*
 * Drives the running game through end-to-end xUnit facts covering quests, the quest HUD and
 * journal, the map, the inspector, barks, console messages, the camera, the storybook, dialog,
 * audio and localisation. Most facts boot the game first. They then build their own assets through
 * Scenes.Asset and the helpers at the bottom, fire them as WytchEvent objects or simulated
 * presses, and advance the game with UnityHost frame runs before asserting on UI text, focus and
 * saved state. Timing runs through all of it: many asserts only hold once enough frames have
 * passed for fades, tweens, delays and timeouts to finish. The static helpers keep no state of
 * their own; they only create scene objects and assets and register quests with the engine.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;
using Wytchwood.Example;
using Xunit;

namespace Wytchwood.Tests
{
    // Jobs 26 quests, 29 map, 30 inspector, 31 dialog, 34 audio, 36 localisation.
    public class StoryTests : GameTest
    {
        /// <summary>
        /// Two objectives: the first completes by obtaining an item, the second only by an event,
        /// and an event fired early must not skip ahead.
        /// </summary>
        [Fact]
        public void Quest_AddedByEventThenObjectivesCompleteInOrderByItemsAndEvents()
        {
            Boot();
            var getTwig = Scenes.Asset<WytchQuestObjective>("Obj_GetTwig");
            getTwig.CompleteOnAllItemsObtained.Add(Engine.Items["item_ing_twig"]);
            var talk = Scenes.Asset<WytchQuestObjective>("Obj_Talk");
            var quest = AddQuest("QuestTwig", getTwig, talk);
            // Built once and fired twice. The first firing, while Obj_GetTwig is still current,
            // must leave Obj_Talk incomplete.
            var completeTalk = Event(e => e.CompleteObjective = talk);

            Assert.True(Event(e => e.AddQuest = quest).DoEvent());
            Assert.True(quest.GameSet_Added);
            Assert.Contains("QuestTwig", Wytch.AddedQuests);
            // Adding the quest makes its first objective the current one.
            Assert.Same(getTwig, Engine.Instance.CurrentObjective);

            completeTalk.DoEvent();
            Assert.False(talk.GameSet_Completed);

            // No event completes Obj_GetTwig. Obtaining the twig in the hidden player inventory
            // does it through CompleteOnAllItemsObtained, and the current objective moves on to
            // Obj_Talk.
            InventoryManager.Instance.AddItem(Wytch.HiddenPlayerInventory, "item_ing_twig");
            Assert.True(getTwig.GameSet_Completed);
            Assert.Same(talk, Engine.Instance.CurrentObjective);

            completeTalk.DoEvent();
            Assert.True(talk.GameSet_Completed);
            // Completing the last objective completes the quest and leaves no current quest.
            Assert.True(quest.GameSet_Completed);
            Assert.Null(Engine.Instance.CurrentQuest);
        }

        [Fact]
        public void Quest_EventGatedByObjectivesAndDelayedUntilItsTime()
        {
            Boot();
            var first = Scenes.Asset<WytchQuestObjective>("Obj_First");
            var quest = AddQuest("QuestGate", first);
            var gated = Event(e => e.AddQuest = quest);
            // The gate names an objective that never completes in this fact, so DoEvent reports
            // false and the quest stays unadded.
            gated.OnlyIfComplete.Add(first);
            Assert.False(gated.DoEvent());
            Assert.False(quest.GameSet_Added);

            var delayed = Event(e => e.AddQuest = quest);
            // A delayed event still reports true at once, but the quest is added only after the
            // one-second delay. The 70 frames run here are taken to cover that second.
            delayed.Delay = 1f;
            Assert.True(delayed.DoEvent());
            Assert.False(quest.GameSet_Added);
            UnityHost.RunFrames(70);
            Assert.True(quest.GameSet_Added);
        }

        [Fact]
        public void Quest_ObjectiveActivatorRunsItsEventsWhenItsObjectiveCompletes()
        {
            Boot();
            var find = Engine.Objectives["Obj_FindGoat"];
            int fired = 0;
            // The activator runs its TryEvents when Objective completes; the listener counts each
            // run.
            var activator = new GameObject("OnGoatFound").AddComponent<DoEventsOnObjectiveComplete>();
            activator.Objective = find;
            activator.TryEvents.Add(Event(e => e.CallMethod.AddListener(() => fired++)));
            UnityEngine.Object.DontDestroyOnLoad(activator.gameObject); // still there when the scene starts again
            // Restarts the witch house scene so the activator has to outlive a scene start. The
            // loop then waits up to 600 more frames for the transition to end and the engine to
            // report ready before any event fires.
            MBEvents.MBConsole.ExecuteLine("console_ChangeScene " + Scenes.WitchHouse);
            UnityHost.RunFrames(10);
            for (int i = 0; i < 600 && (Engine.IsTransitioningScene || !Engine.Instance.IsReady); i++)
                UnityHost.RunFrame();

            // The objective's quest is added before the objective completes; fired must end at
            // exactly 1 for the single completion.
            Event(e => e.AddQuest = Engine.Quests["QuestGoat"]).DoEvent();
            Event(e => e.CompleteObjective = find).DoEvent();
            Assert.Equal(1, fired);
        }

        [Fact]
        public void QuestHud_ShowsNewQuestThenTracksItsObjectiveAndTicksItOff()
        {
            Boot();
            var hud = UIGame.Instance.questInfoUpdate;
            var find = Scenes.Asset<WytchQuestObjective>("Obj_FindRaven", "Find the raven");
            var feed = Scenes.Asset<WytchQuestObjective>("Obj_Feed", "Feed it");
            var quest = AddQuest("QuestRaven", find, feed);
            quest.DisplayName = "The Raven";
            // With CounterTotal 3, the progression text reads (0/3) until the counter moves.
            find.CounterTotal = 3;

            Event(e => e.AddQuest = quest).DoEvent();
            // After 90 frames the new-quest panel shows the title. 600 frames later it has hidden,
            // and the tracker shows the quest name and first objective.
            UnityHost.RunFrames(90);
            Assert.Equal("The Raven", hud.newQuestTitle.text);
            Assert.True(hud.newQuestPanel.gameObject.activeSelf);
            UnityHost.RunFrames(600);
            Assert.False(hud.newQuestPanel.gameObject.activeSelf);
            Assert.Equal("The Raven", hud.questName.text);
            Assert.Equal("Find the raven", hud.mainObjective.objectiveText.text);
            Assert.Equal("(0/3)", hud.mainObjective.progressionValue.text);
            // One AddToObjectiveCounter call moves (0/3) to (1/3) without any frames being run.
            Engine.Instance.QuestSpecialEvents.AddToObjectiveCounter(find);
            Assert.Equal("(1/3)", hud.mainObjective.progressionValue.text);

            Event(e => e.CompleteObjective = find).DoEvent();
            // The check mark appears first; 120 frames later the tracker has moved on to the next
            // objective.
            UnityHost.RunFrames(90);
            Assert.True(hud.mainObjective.checkMark.enabled);
            UnityHost.RunFrames(120);
            Assert.Equal("Feed it", hud.mainObjective.objectiveText.text);
        }

        [Fact]
        public void Journal_OpenedByInputListsAddedQuestsWithTrackedObjectives()
        {
            Boot();
            var journal = UIJournal.Instance;
            UnityHost.RunFrames(180);
            var exceptions = new List<string>();
            // Collects only exceptions logged while the journal is worked with no quests. The
            // handler is removed before the asserts so later logs never reach the list.
            Action<string, string, LogType> onLog = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
            Application.logMessageReceived += onLog;
            Press(102, 30); // no quest yet: one placeholder, however often opened
            Press(ActionID.UICancel, 30);
            Press(102, 30);
            Press(60, 30); // track with nothing listed
            Application.logMessageReceived -= onLog;
            // Still a single placeholder child after two openings, so reopening must not pile up
            // entries.
            Assert.Equal(1, journal.InProgressQuestEntryListRect.childCount);
            Assert.Empty(exceptions);
            Press(ActionID.UICancel, 30);
            var goat = Engine.Quests["QuestGoat"];
            var find = Scenes.Asset<WytchQuestObjective>("Obj_FindRaven", "Find the raven");
            var raven = AddQuest("QuestRaven", find);
            raven.DisplayName = "The Raven";
            Event(e => e.AddQuest = goat).DoEvent();
            Event(e => e.AddQuest = raven).DoEvent();
            // Completing the goat's first objective before opening gives the journal both a
            // completed and an open objective to list.
            Event(e => e.CompleteObjective = goat.ObjectiveSequence[0]).DoEvent();
            UnityHost.RunFrames(180); // the scene's fade-in ends and the player's input goes live

            Press(102, 30);
            Assert.Equal(Focus.JOURNAL, UIManager.Instance.Focus);
            var entries = journal.InProgressQuestEntryListRect.GetComponentsInChildren<JournalQuestEntry>();
            // The raven comes first and is tracked, although the goat was added first; the
            // expected order is the one the journal builds.
            Assert.Equal(new[] { "The Raven", "The Goat" }, Array.ConvertAll(entries, e => e.questName.text));
            Assert.True(entries[0].tracked);
            Press(ActionID.UISelectDown, 30);
            Assert.Equal("The Goat", journal.QuestInfoTitle.text);
            Assert.Equal("Visit the forest", journal.MainObjectiveListRect.GetComponentInChildren<JournalObjective>().ObjectiveTitleText.text);
            Assert.Equal("Find the goat", journal.CompletedObjectiveListRect.GetComponentInChildren<JournalObjective>().ObjectiveTitleText.text);
            // Tracking the goat moves the tracked flag from the first entry to the second. It also
            // makes the goat current, with its second objective current since the first is
            // complete.
            Press(60, 30); // track
            Assert.True(entries[1].tracked && !entries[0].tracked);
            Assert.Same(goat, Engine.Instance.CurrentQuest);
            Assert.Same(goat.ObjectiveSequence[1], Engine.Instance.CurrentObjective);

            Press(ActionID.UICancel, 30);
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
            // Reopening lists the same two entries, not extra copies.
            Press(102, 30);
            Assert.Equal(2, journal.InProgressQuestEntryListRect.GetComponentsInChildren<JournalQuestEntry>().Length);
            Press(62, 30); // tab left
            Assert.Equal(Focus.MAP, UIManager.Instance.Focus);
            Press(63, 30); // tab right
            Assert.Equal(Focus.JOURNAL, UIManager.Instance.Focus);
            // Counts confirm events raised through UIManager; one press must raise exactly one.
            int confirms = 0;
            UIManager.Instance.Event_InputConfirm.AddListener(() => confirms++);
            Press(ActionID.UIConfirm, 30); // into the objective list
            Assert.Equal(1, confirms);
            Press(ActionID.UICancel, 30); // back to the quest list, the journal stays open
            Assert.Equal(Focus.JOURNAL, UIManager.Instance.Focus);
        }

        [Fact]
        public void Map_RecordsVisitedPlacesThenOpenedShowsTitleIconInfoAndTeleportsToTheCursor()
        {
            Boot(wakeUp: true);
            MapEntity("Well", new Vector3(22f, 0f, 5f));
            // Read once and checked after the moves, so the test relies on this being the same
            // list the recorder adds to.
            var visited = SaveManager.Instance.GetData<MapInformationData>(Scenes.WitchHouse + "_map", Scenes.WitchHouse).visitedPositions;
            var player = Player.Instance.transform;
            player.position = new Vector3(20f, 0f, 0f);
            UnityHost.RunFrames(100);
            player.position = new Vector3(24f, 0f, 0f); // too near the last place to record
            UnityHost.RunFrames(100);
            // Only (20,0,0) is recorded; (24,0,0) lies 4 units from it and adds nothing.
            Assert.Equal(new[] { new Vector3(20f, 0f, 0f) }, visited);

            Press(87, 30);
            var map = UIMap.Instance;
            Assert.Equal(Focus.MAP, UIManager.Instance.Focus);
            Assert.Equal("Witch House", map.mapTitle.text);
            // The well's icon is the one tied to an entity. The mouse is put on it, and after two
            // frames the info pane names it.
            var well = Array.Find(map.MapIconParent.GetComponentsInChildren<MapIcon>(), i => i.ReferenceObjectEntity != null);
            Input.mousePosition = well.RectTransform.position;
            UnityHost.RunFrames(2);
            Assert.Equal("Well", map.infoPane.entityName.text);
            // Teleport moves the player to the cursor's place, so the player lands within one unit
            // of the well at (22,0,5).
            MBEvents.MBConsole.ExecuteLine("Teleport");
            Assert.True(Vector3.Distance(new Vector3(22f, 0f, 5f), player.position) < 1f, player.position.ToString());
            // ShowAllMap takes the fog material off the map image; ResetMap puts back the material
            // of the CreateFogMask component.
            MBEvents.MBConsole.ExecuteLine("ShowAllMap");
            Assert.Null(map.MapImage.material);
            MBEvents.MBConsole.ExecuteLine("ResetMap");
            Assert.Same(map.GetComponent<CreateFogMask>().Material, map.MapImage.material);
        }

        [Fact]
        public void MapIcons_HiddenUntilAVisitedPlaceIsNearUnlessPermanent()
        {
            Boot(wakeUp: true);
            MapEntity("Tower", new Vector3(-30f, 0f, -30f));
            // Shrine is permanent and shows without any visit. Tower at (-30,0,-30) shows only
            // after the player stands at (-25,0,-25), about 7.07 units away, and 100 frames pass
            // so that place can be recorded.
            MapEntity("Shrine", new Vector3(30f, 0f, 30f)).GetComponent<MapIconHandler>().permanent = true;
            Press(87, 30);
            // ShownIcons sorts by name, so the expected arrays are alphabetical.
            Assert.Equal(new[] { "Shrine" }, ShownIcons());
            Press(ActionID.UICancel, 30);
            Player.Instance.transform.position = new Vector3(-25f, 0f, -25f);
            UnityHost.RunFrames(100);
            Press(87, 30);
            Assert.Equal(new[] { "Shrine", "Tower" }, ShownIcons());
        }

        [Fact]
        public void Inspector_CursorOnACreatureShowsItsCardAndTeachesOnlyUnhiddenWeaknessRecipes()
        {
            Boot(wakeUp: true);
            var raven = new GameObject("Raven");
            raven.transform.position = Player.Instance.transform.position + new Vector3(2f, 0f, 1f);
            raven.AddComponent<SphereCollider>().radius = 0.5f;
            var entity = raven.AddComponent<Entity>();
            entity.DisplayName = "Raven";
            entity.Lore = "A clever bird.";
            entity.tieredWeaknesses.Add(Weakness("item_food_seeds", "Seeds"));
            // Hidden until Obj_Secret completes, which never happens here. The card therefore
            // lists this weakness as Unknown, and its recipe stays undiscovered.
            entity.tieredWeaknesses.Add(Weakness("item_potion_sleep", "Sleep Potion", Scenes.Asset<WytchQuestObjective>("Obj_Secret")));
            var camera = WytchCamera.Instance.CameraComponent;
            Assert.Equal(Engine.Instance.CameraSettings.DefaultCameraFOV, camera.fieldOfView);

            Press(31, 5); // the opening tween runs from the default toward the inspector's field of view
            // Only 5 frames have run, so the field of view is mid-tween. InRange takes the low
            // bound first, so this holds only while the default is not above the inspector value.
            Assert.InRange(camera.fieldOfView, Engine.Instance.CameraSettings.DefaultCameraFOV, Engine.Instance.CameraSettings.InspectorCameraFOV);
            UnityHost.RunFrames(25);
            Assert.Equal(Focus.INSPECTOR, UIManager.Instance.Focus);
            // The cursor goes on the raven's screen point; after 30 frames its card is up.
            Input.mousePosition = WytchCamera.Instance.CameraComponent.WorldToScreenPoint(raven.transform.position);
            UnityHost.RunFrames(30);
            var card = UIInspector.Instance.InspectorCard;
            Assert.True(card.gameObject.activeSelf);
            Assert.Equal("Raven", card.inspectorName.text);
            Assert.Equal("A clever bird.", card.loreText.text);
            // Seeds is named, and the hidden weakness reads Unknown, in the order the weaknesses
            // were added.
            Assert.Equal(new[] { "Seeds", "Unknown" }, Array.ConvertAll(card.vulnerabilities.GetComponentsInChildren<TextMeshProUGUI>(), t => t.text));
            Assert.Contains("item_food_seeds", Player.Instance.Character.DiscoveredRecipes);
            Assert.DoesNotContain("item_potion_sleep", Player.Instance.Character.DiscoveredRecipes);

            Input.mousePosition = Vector3.zero; // the cursor moved away: the card goes
            UnityHost.RunFrames(5);
            Assert.False(card.gameObject.activeSelf);
            Assert.Null(UIInspector.Instance.currentSelectedEntity);
            // The same press that opened the inspector closes it again.
            Press(31, 30);
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
        }

        [Fact]
        public void Barks_OneBubbleABarkerReplacedOnlyWhenInterruptingAndTimedOut()
        {
            Boot();
            var barks = UIGame.Instance.NPCBarks;
            var wytch = Player.Instance.gameObject;
            // One bubble per barker: the second bark is not interrupting, so it is dropped while
            // Hmm. shows.
            UIGame.Instance.Event_AddBark.Run(Bark("Hmm."), wytch, true);
            UIGame.Instance.Event_AddBark.Run(Bark("Ignored."), wytch, false);
            UnityHost.RunFrame();
            Assert.Equal(new[] { "Hmm." }, BarkTexts(barks));
            // An interrupting bark replaces the shown bubble rather than adding a second one.
            UIGame.Instance.Event_AddBark.Run(Bark("Oh!"), wytch, true);
            UnityHost.RunFrame();
            Assert.Equal(new[] { "Oh!" }, BarkTexts(barks));
            // After 200 frames the bubble has timed out and none remain.
            UnityHost.RunFrames(200);
            Assert.Empty(BarkTexts(barks));
        }

        [Fact]
        public void ConsoleMessages_QueuedOneAtATimeDuplicatesDroppedAndTimedOut()
        {
            Boot();
            var console = UIGame.Instance.GameConsole;
            console.AddConsoleMessage("Found a twig", ConsoleMessageType.Default);
            // The repeated twig message is dropped, so only two messages queue.
            console.AddConsoleMessage("Found a twig", ConsoleMessageType.Default);
            console.AddConsoleMessage("Found a mushroom", ConsoleMessageType.Default);
            UnityHost.RunFrame();
            Assert.Equal(new[] { "Found a twig" }, ShownMessages(console));
            // 330 frames are enough for the first message to time out and the mushroom message to
            // take its place; 330 more empty the console.
            UnityHost.RunFrames(330);
            Assert.Equal(new[] { "Found a mushroom" }, ShownMessages(console));
            UnityHost.RunFrames(330);
            Assert.Empty(ShownMessages(console));
            // The static UIGame.AddConsoleMessage reaches the same console.
            UIGame.AddConsoleMessage("Inventory full!");
            UnityHost.RunFrame();
            Assert.Equal(new[] { "Inventory full!" }, ShownMessages(console));
        }

        [Fact]
        public void Camera_FollowsThePlayerUnlessFrozenAndFlashFadesOut()
        {
            Boot(wakeUp: true);
            var cam = WytchCamera.Instance;
            var player = Player.Instance.transform;
            // The expected follow offset is height above the player and distance behind it along
            // z. cam.distance is asserted positive so the offset has a real backward part.
            var offset = new Vector3(0f, cam.height, -cam.distance);
            Assert.True(cam.distance > 0f);
            Assert.True(Vector3.Distance(player.position + offset, cam.transform.position) < 0.5f);

            // While frozen, the camera does not move at all, although the player steps 6 units
            // away.
            Engine.Instance.Event_CameraFreeze.Run(true);
            var frozenAt = cam.transform.position;
            player.position += new Vector3(6f, 0f, 0f);
            UnityHost.RunFrames(30);
            Assert.Equal(frozenAt, cam.transform.position);
            Engine.Instance.Event_CameraFreeze.Run(false);
            // 180 frames after unfreezing, the camera has caught up to within 0.5 units of the
            // follow point.
            UnityHost.RunFrames(180);
            Assert.True(Vector3.Distance(player.position + offset, cam.transform.position) < 0.5f);

            // A flash adds a ScreenOverlay to the camera; 60 frames later it has been removed.
            Engine.Instance.Event_CameraFlash.Run(0.5f);
            Assert.NotNull(cam.CameraComponent.GetComponent<UnityStandardAssets.ImageEffects.ScreenOverlay>());
            UnityHost.RunFrames(60);
            Assert.Null(cam.CameraComponent.GetComponent<UnityStandardAssets.ImageEffects.ScreenOverlay>());
        }

        [Fact]
        public void Storybook_PagesShownInTurnByConfirmThenEventsAfterAndBackToGame()
        {
            Boot(wakeUp: true);
            var book = UIStorybook.Instance;
            var story = Scenes.Asset<WytchStorybook>("Story_Intro");
            foreach (var text in new[] { "Once upon a time.", "The end." })
                story.Pages.Add(new StorybookPages { paragraphs = new List<StorybookParagraph> { new StorybookParagraph { Text = text } } });
            int after = 0;
            story.DoEventsAfter.Add(Event(e => e.CallMethod.AddListener(() => after++)));

            Event(e => e.StartStorybookSequence = story).DoEvent();
            Assert.Equal(Focus.STORYBOOK, UIManager.Instance.Focus);
            // Each paragraph's text is shown followed by two newlines.
            Assert.Equal("Once upon a time.\n\n", book.displayText.text);
            UnityHost.RunFrames(600);
            // After 600 frames every character of the page is visible.
            Assert.Equal(book.displayText.text.Length, book.displayText.maxVisibleCharacters);
            Press(ActionID.UIConfirm, 30);
            UnityHost.RunFrames(300);
            Assert.Equal("The end.\n\n", book.displayText.text);
            // DoEventsAfter has not run while a page remains.
            Assert.Equal(0, after);
            // Three more confirms and 600 frames end the book. The after-events run once, and the
            // focus goes back to the game.
            Press(ActionID.UIConfirm, 30);
            Press(ActionID.UIConfirm, 30);
            Press(ActionID.UIConfirm, 30);
            UnityHost.RunFrames(600);
            Assert.Equal(1, after);
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
        }

        [Fact]
        public void Dialog_PlayedToItsEndWithAResponseThatTakesAnItem()
        {
            Boot();
            var dialogUI = UIDialog.Instance;
            InventoryManager.Instance.AddItem(Wytch.HiddenPlayerInventory, "item_ing_twig", 2);
            // Counted after adding two, so the later check does not depend on how many twigs the
            // boot left.
            int twigs = Count(Wytch.HiddenPlayerInventory, "item_ing_twig");
            int after = 0;
            var dialog = Scenes.Asset<WytchDialog>("Dialog_Raven");
            dialog.Localize = true;
            dialog.DialogLines.Add(new DialogLine { Title = "Raven", Line = "Caw." });
            dialog.DialogLines.Add(new DialogLine { Title = "Wytch", Line = "Hush." });
            dialog.ResponsePrompt = "Give a twig?";
            // Give is the first response; RequireItemConsume takes one twig from the player when
            // it is chosen.
            dialog.Responses.Add(new DialogResponse { Name = "Give", ResponseItem = Engine.Items["item_ing_twig"], ResponseItemType = ResponseItemType.RequireItemConsume });
            dialog.Responses.Add(new DialogResponse { Name = "Leave", ExitOption = true });
            dialog.DoEventsAfter.Add(Event(e => e.CallMethod.AddListener(() => after++)));

            Event(e => e.StartDialog = dialog).DoEvent();
            UnityHost.RunFrames(60);
            Assert.Equal(Focus.DIALOG, UIManager.Instance.Focus);
            Assert.Equal("Raven", dialogUI.TitleText.text);
            Assert.Equal("Caw.", dialogUI.DialogText.text);
            // Each confirm moves on a line. Two more after Hush. bring up the response prompt.
            Press(ActionID.UIConfirm, 30);
            Assert.Equal("Wytch", dialogUI.TitleText.text);
            Press(ActionID.UIConfirm, 30);
            Press(ActionID.UIConfirm, 30);
            Assert.Equal("Give a twig?", dialogUI.ResponsePromptText.text);
            // This confirm picks the first response, Give, which is why exactly one twig is gone
            // afterwards.
            Press(ActionID.UIConfirm, 30);
            UnityHost.RunFrames(60);

            Assert.Equal(twigs - 1, Count(Wytch.HiddenPlayerInventory, "item_ing_twig"));
            Assert.Equal(1, after);
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
        }

        [Fact]
        public void Audio_EventPlaysItsLoopOnceAFrameAndStopEventStopsIt()
        {
            Boot();
            var loop = Scenes.Asset<WytchAudioEvent>("Play_amb_cauldron");
            loop.Loop = true;
            loop.Clip = AudioClip.Create("cauldron", 44100, 1, 44100, false);
            var stop = Scenes.Asset<WytchAudioEvent>("Stop_amb_cauldron");
            stop.IsStopEvent = true;
            // Registered under the exact name and under the lower-case name. The lower-case table
            // is what lets play_AMB_cauldron find the loop.
            foreach (var e in new[] { loop, stop })
            {
                WytchAudio.AudioEvents.Add(e.name, e);
                WytchAudio.AudioEventsLowerCase.Add(e.name.ToLower(), e);
            }
            var cauldron = new GameObject("Cauldron");
            var other = new GameObject("Other");
            var menu = new GameObject("Menu");
            // Play_sfx_ui_confirm is not registered by this fact; posting it still leaves a
            // playing AudioSource on the menu object.
            WytchAudio.PostEvent("Play_sfx_ui_confirm", menu);
            Assert.True(menu.GetComponent<AudioSource>().isPlaying);

            WytchAudio.PostEvent("play_AMB_cauldron", cauldron);
            // The same loop posted again in the same frame, on another object, is not played:
            // other never gets an AudioSource.
            WytchAudio.PostEvent("Play_amb_cauldron", other);
            Assert.Null(other.GetComponent<AudioSource>());
            // After 120 frames the cauldron's source plays the loop clip; the stop event then
            // stops it without frames being run.
            UnityHost.RunFrames(120);
            var source = cauldron.GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            Assert.Same(loop.Clip, source.clip);
            WytchAudio.PostEvent("Stop_amb_cauldron", cauldron);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void Audio_SavedVolumePrefsAndSceneMusicApplied()
        {
            // Written into the data folder before Boot so the preferences are there when the game
            // starts.
            var prefs = System.IO.Path.Combine(DataPath, SaveManager.DirectoryName);
            System.IO.Directory.CreateDirectory(prefs);
            System.IO.File.WriteAllText(System.IO.Path.Combine(prefs, PreferencesManager.FileName), "{\"Volume\": 10, \"MusicVolume\": 50}");
            Boot();
            var music = AudioClip.Create("theme", 44100, 1, 44100, false);
            new GameObject("SceneAudio").AddComponent<WytchSceneAudio>().MusicClip = music;
            UnityHost.RunFrames(180);

            Assert.Same(music, WytchAudio.Instance.MusicSource.clip);
            Assert.True(WytchAudio.Instance.MusicSource.isPlaying);
            // The source's own volume stays at 1 or more, so the 50 percent music level has to
            // show up in the mixer instead.
            Assert.True(WytchAudio.Instance.MusicSource.volume >= 1f);
            WytchAudio.Instance.MasterGroup.audioMixer.GetFloat("MasterVol", out float master);
            WytchAudio.Instance.MusicGroup.audioMixer.GetFloat("MusicVol", out float musicVol);
            // The expected values equal 20·log10(0.1) = -20 and 20·log10(0.5) ≈ -6.02. The
            // precision arguments round both sides to 1 and 0 decimals, so -6.02 passes as -6.
            Assert.Equal(-20f, master, 1);
            Assert.Equal(-6f, musicVol, 0);
        }

        [Fact]
        public void Localise_SettingsLanguageButtonCyclesBothWaysAndFrenchIsKeptAcrossRuns()
        {
            var menu = OpenSettings();
            var settings = menu.MainMenuSettings;
            // Moves the menu selection onto the language button through the settings button group.
            Select(settings.settingsButtonGroup, () => menu.currentSelectionIndex, settings.languageSettingsButton);
            Assert.Equal("Language: English", settings.languageSettingsButton.label.text);
            Press(ActionID.UISelectRight);
            // A single press to French relabels the other settings buttons and item display names
            // too.
            Assert.Equal("Language: French", settings.languageSettingsButton.label.text);
            Assert.Equal("Camera Sway: Activé", settings.cameraSwayButton.label.text);
            Assert.Equal("No Rumble: Désactivé", settings.noControllerRumble.label.text);
            Assert.Equal("Brindille", Engine.Items["item_ing_twig"].Entity.GetDisplayNameLocalized());
            // Right from French comes back to English, and left returns to French.
            Press(ActionID.UISelectRight);
            Assert.Equal("English", LocalizationManager.CurrentLanguage);
            Press(ActionID.UISelectLeft);
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Press(ActionID.UICancel);

            ResetHost(); // the next run, from the first scene, on the same data folder
            Boot(Scenes.Disclaimer);
            // 360 frames are run before the main menu is fetched from the disclaimer start.
            UnityHost.RunFrames(360);
            menu = MainMenu();
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.Equal("Paramètres", menu.settingsButton.label.text);
        }

        // An entity with a map icon, its icon placed from the map's lower left corner.
        static Entity MapEntity(string name, Vector3 at)
        {
            var icon = UnityHost.CreatePrefab("MapIcon");
            // anchorMin and anchorMax both at Vector2.zero give the icon one anchor point instead
            // of stretching it.
            icon.AddComponent<RectTransform>().anchorMin = Vector2.zero;
            icon.GetComponent<RectTransform>().anchorMax = Vector2.zero;
            icon.AddComponent<MapIcon>();
            var go = new GameObject(name);
            go.transform.position = at;
            // The handler gets the prefab, and the entity added next gives the icon its name.
            go.AddComponent<MapIconHandler>().MapIconPrefab = icon;
            var entity = go.AddComponent<Entity>();
            entity.DisplayName = name;
            return entity;
        }

        static string[] ShownIcons()
        {
            // MapIcon components with no ReferenceObjectEntity are left out; names are sorted so
            // asserts do not depend on child order.
            var icons = Array.FindAll(UIMap.Instance.MapIconParent.GetComponentsInChildren<MapIcon>(), i => i.ReferenceObjectEntity != null);
            var names = Array.ConvertAll(icons, i => i.ReferenceObjectEntity.name);
            Array.Sort(names);
            return names;
        }

        // A weakness to an item that has a recipe, hidden until the given objectives are complete.
        static TieredWeakness Weakness(string name, string displayName, params WytchQuestObjective[] hiddenUntil)
        {
            // The item prefab carries an Entity for its display name, a Recipe, and the
            // InventoryItem the weakness points to.
            var item = UnityHost.CreatePrefab(name);
            item.AddComponent<Entity>().DisplayName = displayName;
            item.AddComponent<Recipe>();
            var weakness = new TieredWeakness { item = item.AddComponent<InventoryItem>() };
            // params allows no objectives, which leaves the list empty.
            weakness.hiddenUntilCompleted.AddRange(hiddenUntil);
            return weakness;
        }

        static BarkEntry Bark(string text)
        {
            // The asset name comes from the text, so two barks with the same text get the same
            // name.
            var bark = Scenes.Asset<BarkEntry>("Bark_" + text);
            bark.barkText = text;
            return bark;
        }

        static string[] BarkTexts(NPCBarks barks)
        {
            // Text of every Bark under the NPCBarks object, so its length is the number of bubbles
            // shown.
            return Array.ConvertAll(barks.GetComponentsInChildren<Bark>(), b => b.BarkText.text);
        }

        static string[] ShownMessages(GameConsole console)
        {
            // Text of every TextMeshProUGUI under the console, in hierarchy order.
            return Array.ConvertAll(console.GetComponentsInChildren<TextMeshProUGUI>(), t => t.text);
        }

        static WytchQuest AddQuest(string name, params WytchQuestObjective[] objectives)
        {
            var quest = Scenes.Asset<WytchQuest>(name);
            quest.ObjectiveSequence.AddRange(objectives);
            // The quest is added to WytchQuests with its objectives already in place, and only
            // then does LoadAllQuests run, so the engine's lookups include it.
            Engine.Instance.WytchQuests.Add(quest);
            Engine.Instance.LoadAllQuests();
            return quest;
        }

        static WytchEvent Event(Action<WytchEvent> set)
        {
            var e = new WytchEvent();
            // The callback runs after Scenes.Deserialized, so the settings it makes are the last
            // ones applied to the event.
            Scenes.Deserialized(e);
            set(e);
            return e;
        }
    }
}
