using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Wytchwood.Example;
using Xunit;

namespace Wytchwood.Tests
{
    // Jobs 26 quests, 31 dialog, 34 audio, 36 localisation.
    public class StoryTests : GameTest
    {
        [Fact]
        public void Quest_AddedByEventThenObjectivesCompleteInOrderByItemsAndEvents()
        {
            Boot();
            var getTwig = Asset<WytchQuestObjective>("Obj_GetTwig");
            getTwig.CompleteOnAllItemsObtained.Add(Item("item_ing_twig"));
            var talk = Asset<WytchQuestObjective>("Obj_Talk");
            var quest = AddQuest("QuestTwig", getTwig, talk);
            var completeTalk = Event(e => e.CompleteObjective = talk);

            Assert.True(Event(e => e.AddQuest = quest).DoEvent());
            Assert.True(quest.GameSet_Added);
            Assert.Contains("QuestTwig", PlayerCharacter.Instance.AddedQuests);
            Assert.Same(getTwig, Engine.Instance.CurrentObjective);

            completeTalk.DoEvent();
            Assert.False(talk.GameSet_Completed);

            InventoryManager.Instance.AddItem(PlayerCharacter.Instance.HiddenPlayerInventory, "item_ing_twig");
            Assert.True(getTwig.GameSet_Completed);
            Assert.Same(talk, Engine.Instance.CurrentObjective);

            completeTalk.DoEvent();
            Assert.True(talk.GameSet_Completed);
            Assert.True(quest.GameSet_Completed);
            Assert.Null(Engine.Instance.CurrentQuest);
        }

        [Fact]
        public void Quest_EventGatedByObjectivesAndDelayedUntilItsTime()
        {
            Boot();
            var first = Asset<WytchQuestObjective>("Obj_First");
            var quest = AddQuest("QuestGate", first);
            var gated = Event(e => e.AddQuest = quest);
            gated.OnlyIfComplete.Add(first);
            Assert.False(gated.DoEvent());
            Assert.False(quest.GameSet_Added);

            var delayed = Event(e => e.AddQuest = quest);
            delayed.Delay = 1f;
            Assert.True(delayed.DoEvent());
            Assert.False(quest.GameSet_Added);
            UnityHost.RunFrames(70);
            Assert.True(quest.GameSet_Added);
        }

        [Fact]
        public void Dialog_PlayedToItsEndWithAResponseThatTakesAnItem()
        {
            Boot();
            var dialogUI = DialogLayer();
            InventoryManager.Instance.AddItem(PlayerCharacter.Instance.HiddenPlayerInventory, "item_ing_twig", 2);
            int twigs = Twigs();
            int after = 0;
            var dialog = Asset<WytchDialog>("Dialog_Raven");
            dialog.Localize = true;
            dialog.DialogLines.Add(new DialogLine { Title = "Raven", Line = "Caw." });
            dialog.DialogLines.Add(new DialogLine { Title = "Wytch", Line = "Hush." });
            dialog.ResponsePrompt = "Give a twig?";
            dialog.Responses.Add(new DialogResponse { Name = "Give", ResponseItem = Item("item_ing_twig"), ResponseItemType = ResponseItemType.RequireItemConsume });
            dialog.Responses.Add(new DialogResponse { Name = "Leave", ExitOption = true });
            dialog.DoEventsAfter.Add(Event(e => e.CallMethod.AddListener(() => after++)));

            Event(e => e.StartDialog = dialog).DoEvent();
            UnityHost.RunFrames(60);
            Assert.Equal(Focus.DIALOG, UIManager.Instance.Focus);
            Assert.Equal("Raven", dialogUI.TitleText.text);
            Assert.Equal("Caw.", dialogUI.DialogText.text);
            Press(ActionID.UIConfirm);
            Assert.Equal("Wytch", dialogUI.TitleText.text);
            Press(ActionID.UIConfirm);
            Press(ActionID.UIConfirm);
            Assert.Equal("Give a twig?", dialogUI.ResponsePromptText.text);
            Press(ActionID.UIConfirm);
            UnityHost.RunFrames(60);

            Assert.Equal(twigs - 1, Twigs());
            Assert.Equal(1, after);
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
        }

        [Fact]
        public void Audio_EventPlaysItsLoopOnceAFrameAndStopEventStopsIt()
        {
            Boot();
            var loop = Asset<WytchAudioEvent>("Play_amb_cauldron");
            loop.Loop = true;
            loop.Clip = AudioClip.Create("cauldron", 44100, 1, 44100, false);
            var stop = Asset<WytchAudioEvent>("Stop_amb_cauldron");
            stop.IsStopEvent = true;
            foreach (var e in new[] { loop, stop })
            {
                WytchAudio.AudioEvents.Add(e.name, e);
                WytchAudio.AudioEventsLowerCase.Add(e.name.ToLower(), e);
            }
            var cauldron = new GameObject("Cauldron");
            var other = new GameObject("Other");

            WytchAudio.PostEvent("play_AMB_cauldron", cauldron);
            WytchAudio.PostEvent("Play_amb_cauldron", other);
            Assert.Null(other.GetComponent<AudioSource>());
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
            var prefs = System.IO.Path.Combine(DataPath, SaveManager.DirectoryName);
            System.IO.Directory.CreateDirectory(prefs);
            System.IO.File.WriteAllText(System.IO.Path.Combine(prefs, PreferencesManager.FileName), "{\"Volume\": 10, \"MusicVolume\": 50}");
            Boot();
            var music = AudioClip.Create("theme", 44100, 1, 44100, false);
            new GameObject("SceneAudio").AddComponent<WytchSceneAudio>().MusicClip = music;
            UnityHost.RunFrames(180);

            Assert.Same(music, WytchAudio.Instance.MusicSource.clip);
            Assert.True(WytchAudio.Instance.MusicSource.isPlaying);
            Assert.True(WytchAudio.Instance.MusicSource.volume >= 1f);
            WytchAudio.Instance.MasterGroup.audioMixer.GetFloat("MasterVol", out float master);
            WytchAudio.Instance.MusicGroup.audioMixer.GetFloat("MusicVol", out float musicVol);
            Assert.Equal(-20f, master, 1);
            Assert.Equal(-6f, musicVol, 0);
        }

        [Fact]
        public void Localise_TranslatesTermsAndCyclesLanguagesBothWays()
        {
            var source = WytchLocalize.LanguageSourceData;
            source.AddLanguage("French", "fr");
            source.SetTranslation("Useable/Use", "French", "Utiliser");
            int changed = 0;
            WytchLocalize.Event_LanguageChanged.AddListener(() => changed++);

            Assert.Equal("Use", "Use".TranslateAndAddToTerms("Useable"));
            WytchLocalize.NextLanguage(1);
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.Equal("French", PreferencesManager.Data.Language);
            Assert.Equal(1, changed);
            Assert.Equal("Utiliser", "Use".TranslateAndAddToTerms("Useable"));
            Assert.Equal("Cast", "Cast".TranslateAndAddToTerms("Useable"));
            WytchLocalize.NextLanguage(1);
            Assert.Equal("English", LocalizationManager.CurrentLanguage);
            WytchLocalize.NextLanguage(-1);
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
        }

        static void Boot()
        {
            Scenes.Register();
            Scenes.Boot();
        }

        static int Twigs()
        {
            return InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.HiddenPlayerInventory, "item_ing_twig");
        }

        static void Press(int action)
        {
            var player = ReInput.players.GetPlayer(0);
            player.SetButton(action, true);
            UnityHost.RunFrame();
            player.SetButton(action, false);
            UnityHost.RunFrames(30);
        }

        static InventoryItem Item(string name)
        {
            return Engine.Instance.SpawnablePrefabs.Find(p => p.name == name).GetComponent<InventoryItem>();
        }

        static WytchQuest AddQuest(string name, params WytchQuestObjective[] objectives)
        {
            var quest = Asset<WytchQuest>(name);
            quest.ObjectiveSequence.AddRange(objectives);
            Engine.Instance.WytchQuests.Add(quest);
            Engine.Instance.LoadAllQuests();
            return quest;
        }

        static WytchEvent Event(Action<WytchEvent> set)
        {
            var e = Serialized(new WytchEvent());
            set(e);
            return e;
        }

        static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = Serialized(ScriptableObject.CreateInstance<T>());
            asset.name = name;
            return asset;
        }

        // As Unity deserialises: lists, events and serialisable classes created, never null.
        static T Serialized<T>(T target)
        {
            foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var t = f.FieldType;
                if (f.GetValue(target) == null && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(target, Activator.CreateInstance(t));
            }
            return target;
        }

        // The dialog layer of the UI prefab, wired as its inspector would, and registered with the UIManager.
        static UIDialog DialogLayer()
        {
            var go = new GameObject("Dialog");
            go.SetActive(false);
            go.transform.SetParent(UIManager.Instance.transform);
            go.AddComponent<RectTransform>();
            if (CursorManager.Instance.cursorGraphic == null)
                Wire(CursorManager.Instance, "cursorGraphic", "cursorImage");
            var dialog = go.AddComponent<UIDialog>();
            dialog.settings = ScriptableObject.CreateInstance<DialogueSettings>();
            Wire(dialog, "TitleRect", "TitleText", "ResponsePromptRect", "ResponsePromptText", "Overlay", "PortraitLeft", "PortraitLeft_Image", "PortraitRight",
                "PortraitRight_Image", "DissolveMask", "DissolveMaskContainer", "PortraitRightGoal", "PortraitLeftGoal", "DialogueBox", "SpellBook",
                "ResponseTemplate", "DialogText", "ContinuePrompt");
            dialog.DissolveMask.AddComponent<Coffee.UIExtensions.UIDissolve>();
            dialog.ResponseTemplate.gameObject.AddComponent<CanvasGroup>();
            Wire(dialog.ResponseTemplate, "Text", "Icon", "Highlighted");
            go.SetActive(true);
            UIManager.Instance.DialogLayer = dialog;
            typeof(UIManager).GetMethod("InitUILayers", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(UIManager.Instance, null);
            return dialog;
        }

        static void Wire(Component owner, params string[] fields)
        {
            foreach (var name in fields)
            {
                var field = owner.GetType().GetField(name);
                var go = new GameObject(name);
                go.transform.SetParent(owner.transform);
                var rect = go.AddComponent<RectTransform>();
                field.SetValue(owner, field.FieldType == typeof(GameObject) ? go : field.FieldType == typeof(RectTransform) ? rect : go.AddComponent(field.FieldType));
            }
        }
    }
}
