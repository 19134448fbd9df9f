/*
 * Builds in code the scene contents, the persistent Engine prefab and the UI tree that the game's
 * components would otherwise get from Unity's serialised scenes and prefabs. Register must run
 * before anything else here: it builds the Engine prefab kept in enginePrefab, which
 * AddGameEngine, Prefab and every scene builder read, and it hands three scene builders to
 * UnityHost as callbacks. Boot then loads a scene and pumps frames until the Engine is up. Most
 * wiring goes through reflection: Wire makes one child object per named field and stores the
 * matching component, Deserialized fills null lists, arrays and serialisable classes, and
 * LoadSettings fills settings assets from JSON files next to the program. Items are looked up by
 * name in the Engine's SpawnablePrefabs, and in one place by their index in that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Rewired;
using Rewired.Components;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Wytchwood.Example
{
    // The host's part of the scenes: the objects Unity would load from the first scene and the prefabs and assets
    // they reference, built in code. Tests call these too.
    public static class Scenes
    {
        /// <summary>
        /// Boot also uses WitchHouse as its default scene and to decide whether it must wait for
        /// IsReady, and BuildGameDataInitializer uses it as a child object's name.
        /// </summary>
        public const string Disclaimer = "Disclaimer", MainMenu = "MainMenu", WitchHouse = "witchhouse_house";

        /// <summary>
        /// Assigned only by Register and read by AddGameEngine and Prefab, so no scene can be built
        /// and no item looked up before Register has run. A second Register call builds a new
        /// prefab and replaces this one.
        /// </summary>
        static GameObject enginePrefab;

        // Registers the scenes (Disclaimer, MainMenu, witchhouse_house) and the resources the game loads by path.
        public static void Register()
        {
            // The resource is registered under the same name the prefab carries, before any scene
            // loads, so a load of that path finds it as soon as the first scene's objects wake.
            var rewired = UnityHost.CreatePrefab("Rewired Input Manager");
            rewired.AddComponent<InputManager>();
            UnityHost.RegisterResource("Rewired Input Manager", rewired);
            // This must come before the scene registrations because every scene builder starts
            // with AddGameEngine, which reads enginePrefab.
            enginePrefab = BuildEnginePrefab();
            // Only the method groups are passed here; none of the builders runs inside Register.
            UnityHost.RegisterScene(Disclaimer, BuildDisclaimer);
            UnityHost.RegisterScene(MainMenu, BuildMainMenu);
            UnityHost.RegisterScene(WitchHouse, BuildWitchHouse);
        }

        // Loads the first scene and runs frames until the Engine is initialised and the scene ready.
        public static void Boot(string scene = WitchHouse)
        {
            // The load only takes effect once frames run, and the loop below pumps them.
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            // Runs at most 600 frames and stops at the first frame where Engine.Instance exists
            // and is initialised; the witch house must also report IsReady, while Disclaimer and
            // MainMenu need only initialisation. If 600 frames pass without that, Boot returns
            // anyway, so callers check Engine.Instance themselves.
            for (int i = 0; i < 600 && !(Engine.Instance != null && Engine.Instance.IsInitialized && (scene != WitchHouse || Engine.Instance.IsReady)); i++)
                UnityHost.RunFrame();
        }

        // Every scene holds a GameEngine; the first one creates the persistent Engine from its prefab.
        static GameEngine AddGameEngine()
        {
            var go = new GameObject("GameEngine");
            // Unity holds back Awake for a component added to an inactive object until the object
            // is activated, so the object is deactivated first. That way GameEngine wakes only
            // after EnginePrefab has been set.
            go.SetActive(false);
            go.AddComponent<GameEngine>().EnginePrefab = enginePrefab.GetComponent<Engine>();
            go.SetActive(true);
            // The builders ignore the returned component. They call this only so that the object
            // exists in the scene.
            return go.GetComponent<GameEngine>();
        }

        static void BuildWitchHouse()
        {
            // AddGameEngine comes first in every scene builder, so the GameEngine is in place
            // before the rest of the scene is created.
            AddGameEngine();
            // A bare object: its name and position are all it carries.
            new GameObject("_PlayerStart").transform.position = new Vector3(2f, 0f, 3f);
            // The entrance is found by its EntranceName "chair", not by its object name.
            var chair = new GameObject("Chair").AddComponent<TransitionEntrance>();
            chair.EntranceName = "chair";
            chair.transform.position = new Vector3(-1f, 0f, 2f);
            var props = new GameObject("SceneProperties").AddComponent<SceneProperties>();
            props.DisplayName = "Witch House";
            props.IsInside = true;
            // This calls the local Instantiate helper, not Unity's. Two twigs can share a prefab
            // because each one's save id includes its position, so the ids differ.
            Instantiate("item_ing_twig", new Vector3(4f, 0f, 1f));
            Instantiate("item_ing_twig", new Vector3(-3f, 0f, 2f));
            Instantiate("item_ing_mushroom", new Vector3(1f, 0f, -2f));
            var chicken = new GameObject("Chicken");
            // The chicken stays inactive until every component and field is set, so its components
            // wake with a complete object when it is activated below.
            chicken.SetActive(false);
            chicken.transform.position = new Vector3(-2f, 0f, -3f);
            chicken.AddComponent<Entity>().DisplayName = "Chicken";
            chicken.AddComponent<NavMeshAgent>();
            // The Slots list is set to an empty list here so the inventory starts with no slots
            // and never a null list.
            chicken.AddComponent<Inventory>().Slots = new List<InventorySlot>();
            chicken.AddComponent<Chicken>();
            // It wanders the house, and its place is saved with the scene.
            chicken.AddComponent<BehaviorFramework.UtilityTreeController>().SerializedBehaviors = "[{'$type':'Wytchwood.Behaviors.WanderBehavior','MinWanderDistance':1,'MaxWanderDistance':3}]";
            // UID "Chicken" is a fixed name, so every build of the scene gives the chicken the
            // same save key.
            var chickenSave = chicken.AddComponent<SaveDataTag>();
            (chickenSave.UID, chickenSave.SaveDataType) = ("Chicken", SaveDataType.CharacterPositionData);
            // Its two side bones are front and back. Through AddSkeleton, idle, walk and run get
            // 1-second animations and the other seven get 0.5 seconds.
            AddSkeleton(chicken, AnimationSideCount.FourSided, new[] { "front", "back" }, "idle", "walk", "run", "eat", "peck", "sleep", "death", "fall asleep", "wake up");
            chicken.SetActive(true);
            // A storage chest holding the firefly lantern and two protection spells, saved with what it holds.
            var chest = new GameObject("StorageChest");
            // Inactive for the same reason as the chicken: the Inventory, ItemContainer and
            // SaveDataTag are all filled before anything wakes.
            chest.SetActive(false);
            chest.transform.position = new Vector3(-4f, 0f, 4f);
            chest.AddComponent<Entity>().DisplayName = "Chest";
            chest.AddComponent<BoxCollider>();
            // Prefab finds both items by name among the Engine's SpawnablePrefabs, so this relies
            // on BuildEnginePrefab having added item_tool_fireflyLamp and item_spell_protection.
            // The lantern goes in slot 0 and the spell in slot 1.
            chest.AddComponent<Inventory>().Slots = new List<InventorySlot> { new InventorySlot(null, Prefab("item_tool_fireflyLamp"), 0), new InventorySlot(null, Prefab("item_spell_protection"), 1, 2) };
            var container = chest.AddComponent<ItemContainer>();
            (container.UINumColumns, container.UINumRows) = (3, 2);
            // Unlike the loose items, the chest's save key does not depend on its position.
            var chestSave = chest.AddComponent<SaveDataTag>();
            (chestSave.UID, chestSave.SaveDataType) = ("StorageChest_witchhouse", SaveDataType.ItemContainerData);
            chest.SetActive(true);
            // The map comes last, after everything it could show has been placed.
            AddMap();
        }

        // The scene's map: a top-down map camera and the MapUpdate that hands the map sprite to the map page.
        static void AddMap()
        {
            var go = new GameObject("MapCamera");
            // Inactive so that MapCamera wakes with cameraComponent already set.
            go.SetActive(false);
            // Fifty units up and pitched 90 degrees about x, the camera looks straight down at the
            // ground plane.
            go.transform.position = new Vector3(0f, 50f, 0f);
            go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            var camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            // An orthographic size of 40 is half the view's height, so the camera covers 80 world
            // units top to bottom.
            camera.orthographicSize = 40f;
            go.AddComponent<MapCamera>().cameraComponent = camera;
            go.SetActive(true);
            // The texture is 1024 square, the same size BuildMap gives MapRect and MapIconLayer.
            var texture = new Texture2D(1024, 1024);
            // The sprite spans the whole texture with its pivot at the centre. MapSprite is set
            // through Set, which also reaches non-public fields.
            Set(new GameObject("MapUpdate").AddComponent<MapUpdate>(), "MapSprite", Sprite.Create(texture, new Rect(0f, 0f, 1024f, 1024f), new Vector2(0.5f, 0.5f)));
        }

        // The game's first scene: its messages fade in and out, then the main menu loads.
        static void BuildDisclaimer()
        {
            // The Disclaimer scene gets its own GameEngine, like every scene.
            AddGameEngine();
            var go = new GameObject("Disclaimer");
            go.SetActive(false);
            go.AddComponent<RectTransform>();
            // global:: is needed because inside Scenes the bare name Disclaimer means the string
            // constant, not the component type.
            var disclaimer = go.AddComponent<global::Disclaimer>();
            // The name given here is the one Register gave BuildMainMenu, so the disclaimer's next
            // scene resolves to that builder.
            disclaimer.mainMenuScene = MainMenu;
            // UI adds each CanvasGroup on its own child, named Message1 and Message2, under the
            // disclaimer object.
            disclaimer.messageSections = new List<CanvasGroup> { UI<CanvasGroup>(go, "Message1"), UI<CanvasGroup>(go, "Message2") };
            go.SetActive(true);
        }

        // The main menu canvas: engagement screen, menu buttons, save slot selector and settings pages.
        static void BuildMainMenu()
        {
            // The main menu also gets its own GameEngine.
            AddGameEngine();
            var root = new GameObject("MainMenuCanvas");
            // The whole canvas stays inactive until the end of the method, so MainMenuV2 and its
            // children wake fully wired.
            root.SetActive(false);
            root.AddComponent<RectTransform>();
            var menu = root.AddComponent<MainMenuV2>();
            // For each named field, Wire adds a child under the menu and stores in that field a
            // component of the field's type, or the GameObject or RectTransform itself.
            Wire(menu, "Credits", "engagementScreenRoot", "engagementScreenOverlay", "sceneScreenOverlay", "engagementScreenPrompt",
                "engagementScreenEffects", "indicator", "menuButtonsRoot", "fileSelector", "backdrop", "backdropAnimator");
            // engagementScreenRoot is a GameObject field, so the CanvasGroup is added onto it
            // directly.
            menu.engagementScreenRootCG = menu.engagementScreenRoot.AddComponent<CanvasGroup>();
            // This overload parents the button children under menuButtonsRoot but stores them on
            // the menu's own fields.
            Wire(menu.menuButtonsRoot.transform, menu, "continueButton", "newGameButton", "loadGameButton", "settingsButton", "feedbackButton", "exitButton");
            // Credits is hidden at the start and is only shown when something turns it on.
            menu.Credits.gameObject.SetActive(false);
            // The backdrop animator gets a single 2-second clip named Pan Down.
            menu.backdropAnimator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Pan Down", length = 2f } } };
            var files = menu.fileSelector;
            // Wire creates the file selector as a child but does not set its back-reference, so it
            // is set here.
            files.mainMenu = menu;
            Wire(files, "saveSlotParent", "saveSlotParentCG", "headerText", "mainPanel", "mainPanelCanvasGroup", "overlay", "confirmationPanel");
            // The three slots sit under saveSlotParent and are stored on the file selector.
            Wire(files.saveSlotParent, files, "slot1", "slot2", "slot3");
            var confirm = files.confirmationPanel;
            // The confirmation panel's parent field is set by hand for the same reason as mainMenu
            // above.
            confirm.parent = files;
            Wire(confirm, "mainPanel", "mainPanelCanvasGroup", "overlay", "mainMessage", "subMessage", "confirmButton", "denyButton", "selectionIndicator", "displaySave");
            // The three save slots and the confirmation panel's displaySave each get the same
            // three children.
            foreach (var slot in new[] { files.slot1, files.slot2, files.slot3, confirm.displaySave })
                Wire(slot, "dateGUI", "questTitleGUI", "questIcon");
            // Both panels are hidden only after their children are wired, so the hidden objects
            // are already complete.
            confirm.gameObject.SetActive(false);
            files.gameObject.SetActive(false);
            // Settings builds the page under the main menu object and returns its
            // MainMenuSettings.
            menu.MainMenuSettings = Settings(menu);
            // This is the single point at which the menu, its selector and its settings page
            // become active.
            root.SetActive(true);
        }

        // The settings page of a menu (main or in-game), with its graphics and audio pages.
        static MainMenuSettings Settings(Component menu)
        {
            // The page sits under the given menu's object, whichever menu it is.
            var go = Child(menu.gameObject, "Settings");
            go.SetActive(false);
            go.AddComponent<RectTransform>();
            var settings = go.AddComponent<MainMenuSettings>();
            // Exactly one of these two casts gives a value: the main menu passes a MainMenuV2 and
            // BuildUI passes the in-game UIMenuV2, so the other field stays null.
            settings.MainMenu = menu as MainMenuV2;
            settings.IngameMenu = menu as UIMenuV2;
            Wire(settings, "settingsButtonsRoot", "mapper");
            // The ten buttons sit under settingsButtonsRoot but are stored on the settings
            // component.
            Wire(settings.settingsButtonsRoot.transform, settings, "audioButton", "qualitySettingsButton", "remapSettingsButton", "languageSettingsButton",
                "feedbackButton", "creditsButton", "dialogSpeedButton", "cameraSwayButton", "noControllerRumble", "backSettingsButton");
            // The graphics and audio pages are components on the same object as the settings, not
            // separate children.
            var graphics = go.AddComponent<MainMenuGraphics>();
            Wire(graphics, "buttonsRoot");
            Wire(graphics.buttonsRoot.transform, graphics, "fullScreenButton", "backButton");
            var audio = go.AddComponent<MainMenuAudio>();
            Wire(audio, "buttonsRoot");
            Wire(audio.buttonsRoot.transform, audio, "volumeButton", "musicVolumeButton", "effectsVolumeButton", "backButton");
            // The object is activated after all three pages are wired.
            go.SetActive(true);
            return settings;
        }

        // An item placed in the scene, with the fixed save id the scene holds for it.
        static void Instantiate(string item, Vector3 at)
        {
            // UnityEngine.Object is named in full because this method's own name hides Unity's
            // Instantiate. Cloning the InventoryItem clones its whole object and returns the
            // clone's component, and the lines below reach the transform and siblings through it.
            var go = UnityEngine.Object.Instantiate(Prefab(item));
            go.transform.position = at;
            // The UID is the item name, an underscore and the position's text form, so twigs at
            // different spots get different keys. The prefab's PrefabGuid is left as it was.
            go.GetComponent<SaveDataTag>().UID = item + "_" + at;
        }

        static InventoryItem Prefab(string item)
        {
            // This matches the prefab's object name, which AddItem took from its name argument,
            // and returns the InventoryItem of the first match.
            return enginePrefab.GetComponent<Engine>().SpawnablePrefabs.Find(p => p.name == item).GetComponent<InventoryItem>();
        }

        static GameObject BuildEnginePrefab()
        {
            // Everything below hangs off this one object, and AddGameEngine reads its Engine
            // component.
            var go = UnityHost.CreatePrefab("Engine");
            var engine = go.AddComponent<Engine>();
            // Each non-public Engine field that is typed exactly ScriptableObject and whose name
            // ends in Prefab gets a settings asset. The last six characters are cut off to name
            // the class: CameraSettingsPrefab gives Wytchwood.CameraSettings, which is then loaded
            // from CameraSettings.json.
            foreach (var field in typeof(Engine).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (field.FieldType == typeof(ScriptableObject) && field.Name.EndsWith("Prefab"))
                    field.SetValue(engine, LoadSettings(typeof(Engine).Assembly.GetType("Wytchwood." + field.Name.Substring(0, field.Name.Length - 6))));
            // The player prefab field is non-public, so it is set by reflection.
            Set(engine, "PlayerPrefab", BuildPlayerPrefab());
            // A separate prefab holds only the QuestSpecialEvents component.
            var quest = UnityHost.CreatePrefab("QuestSpecialEvents");
            quest.AddComponent<QuestSpecialEvents>();
            Set(engine, "QuestSpecialEventsPrefab", quest);
            // The initializer objects are children of the Engine object, built by
            // BuildGameDataInitializer.
            engine.GameDataInitializer = BuildGameDataInitializer(go);
            // Both objectives are built here so AddQuest can list them and UIGame can receive them
            // further down.
            var findGoat = Asset<WytchQuestObjective>("Obj_FindGoat", "Find the goat");
            var visitForest = Asset<WytchQuestObjective>("Obj_VisitForest", "Visit the forest");
            AddQuest(engine, "QuestGoat", "The Goat", "5d0c8a3e-7b21-4f6a-9c4e-2a8b1f3d6e70", findGoat, visitForest);
            // The keywords the game's code and the creatures' AI name; their entities are on the Default or Entity layer.
            foreach (var name in new[] { "Player", "Flying", "Predator", "FishBait" })
            {
                // Each keyword asset is named after the keyword.
                var keyword = Asset<KeyWord>(name);
                // The Default and Entity layers go into every keyword's mask.
                keyword.LayerMask = LayerMask.GetMask("Default", "Entity");
                // Get returns the Engine's own list object, so Add grows the list inside the
                // Engine.
                Get<List<KeyWord>>(engine, "KeywordObjects").Add(keyword);
            }
            foreach (var effect in new[] { "castready", "itemsparkle", "craft", "moveping", "trail_throw", "hit_blood", "hit_basic", "witch_consume", "walk_dust" })
            {
                // Each effect is a prefab named after the effect, holding ParticleEffectSettings.
                var pfx = UnityHost.CreatePrefab(effect).AddComponent<ParticleEffectSettings>();
                // Each effect's ParticleSystem sits on the same object as its settings.
                pfx.ParticleSystem = pfx.gameObject.AddComponent<ParticleSystem>();
                engine.ParticleEffectSettingsPrefabs.Add(pfx);
            }
            // The sound events the game's code posts, named as posted (Play_ and the name; UIContainer's OpenContainer bare), each
            // with a blank clip in place of its recording.
            foreach (var sound in new[] {
                "Bush_Rustle", "Dog_bark", "Farmer_Eat", "goat_bleat", "Harvest_Body", "particle_effects_item_get", "Pickup", "Pig_Eat",
                "Player_Hurt", "sfx_3d_creature_attack", "sfx_3d_human_warn", "sfx_player_attack", "sfx_player_craft_potion", "sfx_player_die",
                "sfx_player_eat", "sfx_player_interact", "sfx_player_laugh_short", "sfx_player_throw", "sfx_player_use_spell", "sfx_poop",
                "sfx_trap", "sfx_ui_cancel", "sfx_ui_click", "sfx_ui_confirm", "sfx_ui_craft", "sfx_ui_inspect", "sfx_ui_invalid", "sfx_ui_nav",
                "sfx_ui_newObjective", "sfx_ui_objectiveComplete", "sfx_ui_questComplete", "sfx_ui_questStart", "sfx_ui_quest_added",
                "sfx_ui_spellbook_open", "sfx_ui_spellcastValid", "sfx_ui_textTone", "sfx_ui_toggleInspection", "tut_stinger_sequence" }.Select(s => "Play_" + s).Append("OpenContainer"))
            {
                // Each asset's name is the posted name: Pickup becomes Play_Pickup, while
                // OpenContainer keeps its bare name. That makes 39 events: 38 prefixed names plus
                // OpenContainer.
                var audioEvent = Asset<WytchAudioEvent>(sound);
                // One sample, one channel, at 44100 Hz: as short as a clip can be.
                audioEvent.Clip = AudioClip.Create(sound, 1, 1, 44100, false);
                engine.AudioEvents.Add(audioEvent);
            }
            // The tracker settings were loaded by the reflection loop at the top, so BuildUI must
            // run after it.
            BuildUI(go, (QuestInfoTrackerSettings)Get<ScriptableObject>(engine, "QuestInfoTrackerSettingsPrefab"));
            // The true argument makes the search include inactive objects, so UIGame is found
            // whatever state its object is in.
            go.GetComponentInChildren<UIGame>(true).Obj_FindGoat = findGoat;
            go.GetComponentInChildren<UIGame>(true).Obj_VisitForest = visitForest;
            var cameras = Child(go, "Cameras");
            Child(cameras, "_CameraTarget").AddComponent<CameraTarget>();
            // The MainCamera tag lets Unity's Camera.main lookup find this camera.
            var camera = Child(cameras, "Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<ObjectVisibility>();
            camera.AddComponent<WytchCamera>().CameraComponent = camera.AddComponent<Camera>();
            var cameraSettings = (CameraSettings)Get<ScriptableObject>(engine, "CameraSettingsPrefab");
            // The field of view comes from the loaded CameraSettings, either a value from its JSON
            // file or the class default.
            camera.GetComponent<Camera>().fieldOfView = cameraSettings.DefaultCameraFOV;
            // Turned down toward the point it follows from its height and distance behind it.
            camera.transform.rotation = Quaternion.Euler(Mathf.Atan2(cameraSettings.DefaultCameraHeight, cameraSettings.DefaultCameraDistance) * Mathf.Rad2Deg, 0f, 0f);
            // The highlight material is made from a null shader.
            camera.AddComponent<Wytchwood.Render.RenderHighlight>().highlightMaterial = new Material((Shader)null);
            Child(go, "ParticleEffectManager").AddComponent<ParticleEffectManager>();
            Child(go, "RenderEvents").AddComponent<RenderEvents>();
            Child(go, "AreaManager").AddComponent<AreaManager>();
            var cursor = Child(go, "Cursor");
            // The cursor canvas takes the screen size at the moment the prefab is built.
            cursor.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            cursor.AddComponent<Canvas>();
            var mouse = cursor.AddComponent<PlayerMouse>();
            var cursorManager = cursor.AddComponent<CursorManager>();
            Wire(cursorManager, "cursor", "cursorGraphic", "cursorImage");
            cursorManager.CursorCanvas = (RectTransform)cursor.transform;
            // MouseMovedCall links the mouse's position event to
            // CursorManager.OnScreenPositionChanged when it wakes, as a call set in the inspector
            // would.
            var mouseCall = cursor.AddComponent<MouseMovedCall>();
            (mouseCall.Mouse, mouseCall.Target, mouseCall.Method) = (mouse, cursorManager, nameof(CursorManager.OnScreenPositionChanged));
            var audio = Child(go, "WytchAudio").AddComponent<WytchAudio>();
            // The six mixer groups are stored in WytchAudio fields that share their names, through
            // Set, because some may be non-public.
            foreach (var group in new[] { "MasterGroup", "MusicGroup", "EffectsGroup", "GameGroup", "UIGroup", "AmbientGroup" })
                Set(audio, group, new AudioMixerGroup { name = group });
            // The items are added in this order: twig, mushroom, firefly lantern, protection
            // spell, puppet. Code below reads SpawnablePrefabs[0], [1] and [2] as the first three
            // of these.
            AddItem(engine, "item_ing_twig", "Twig", true, "8b1d6f5e-2a44-4c1e-9d1b-0a3c5e7f9b21");
            AddItem(engine, "item_ing_mushroom", "Mushroom", true, "3f6a2c4d-5b7e-4d8f-a1c2-9e0b4d6f8a13");
            AddItem(engine, "item_tool_fireflyLamp", "Firefly Lantern", false, "c2e4a6b8-1d3f-4a5c-8e7b-6d9f0a2c4e35").AddComponent<LightItem>().lightColor = new Color(1f, 0.85f, 0.5f);
            ((SpecialItems)Get<ScriptableObject>(engine, "SpecialItemsPrefab")).FireflyLantern = engine.SpawnablePrefabs[2].GetComponent<InventoryItem>();
            var protection = AddItem(engine, "item_spell_protection", "Protection Spell", false, "e7a1c3f5-9b2d-4e6f-8a0c-1d3e5f7a9b46").AddComponent<Spell>();
            // A spell cast on the witch herself; its blank animation name loads as "" (the default spellcast plays).
            (protection.CanUseOnSelf, protection.animationName) = (true, "");
            // The chained assignment gives SpellAction its property asset and keeps the same asset
            // in properties. Asset's Deserialized step created spellProperties if it is a
            // serialisable class, so its fields can be set at once.
            var properties = protection.gameObject.AddComponent<SpellAction>().spellEffectProperty = Asset<SpellEffectProperties>("ProtectionProperties");
            (properties.spellProperties.effectToApply, properties.spellProperties.duration) = (SpellEffects.ProtectionEffect, 30f);
            // A puppet placed on the ground and steered in the witch's place until the primary action recalls it to the bag.
            var puppet = AddItem(engine, "item_spell_puppet", "Puppet", false, "4b9d2f71-6c3e-4a85-b0d7-8e1f3a5c7d92").AddComponent<Spell>();
            (puppet.CastStyle, puppet.animationName) = (CastStyle.PLACE, "");
            // The puppet prefab gets its own NavMeshAgent, like the player and the chicken.
            puppet.gameObject.AddComponent<NavMeshAgent>();
            puppet.gameObject.AddComponent<PuppetAction>();
            // The lantern is crafted from two twigs and a mushroom; the crafting book lists the items' recipes, reagents apart.
            engine.SpawnablePrefabs[2].AddComponent<Recipe>().RequiredIngredients.AddRange(new[] { engine.SpawnablePrefabs[0], engine.SpawnablePrefabs[0], engine.SpawnablePrefabs[1] });
            // The CraftingMenuSettings asset is the one the reflection loop at the top loaded.
            var crafting = (CraftingMenuSettings)Get<ScriptableObject>(engine, "CraftingMenuSettingsPrefab");
            // Only the lantern has a Recipe at this point. It was added as not an ingredient, so
            // if the recipe's InventoryItem is the lantern's own item it goes to Spells.
            foreach (var item in engine.SpawnablePrefabs)
                if (item.GetComponent<Recipe>() is Recipe recipe)
                    (recipe.InventoryItem.IsIngredient ? crafting.Reagents : crafting.Spells).Add(recipe);
            return go;
        }

        // The player mouse's inspector-set On Screen Position Changed call, stored as Unity stores it (target and method name).
        public class MouseMovedCall : MonoBehaviour
        {
            /// <summary>
            /// All three fields must be set before Awake runs, because that is when they are read.
            /// </summary>
            public PlayerMouse Mouse;
            public MonoBehaviour Target;
            public string Method;

            void Awake()
            {
                // CreateDelegate binds Method by name to the Target instance as a handler that
                // takes a Vector2. If no such method exists, CreateDelegate throws an
                // ArgumentException.
                Mouse.onScreenPositionChanged.AddListener((UnityEngine.Events.UnityAction<Vector2>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<Vector2>), Target, Method));
            }
        }

        static void AddQuest(Engine engine, string name, string displayName, string guid, params WytchQuestObjective[] objectives)
        {
            // Asset puts displayName into the quest's public DisplayName field.
            var quest = Asset<WytchQuest>(name, displayName);
            quest.ObjectiveSequence.AddRange(objectives);
            // The same objectives make up both the quest's ordered steps and the steps that
            // complete it.
            quest.QuestCompletionSequence.AddRange(objectives);
            engine.WytchQuests.Add(quest);
            // The quest and its guid are appended together, so each quest and its guid keep the
            // same index as long as nothing adds to one list alone.
            Get<List<string>>(engine, "WytchQuestGuids").Add(guid);
        }

        // An asset as Unity loads it: serialised lists empty rather than null, serialisable classes created.
        public static T Asset<T>(string name, string displayName = null) where T : ScriptableObject
        {
            // CreateInstance calls no field filling of its own here, which is why Deserialized
            // runs next.
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            Deserialized(asset);
            // GetField with no flags finds only public fields. Types without a public DisplayName
            // are left as they are, and a null displayName stores null.
            asset.GetType().GetField("DisplayName")?.SetValue(asset, displayName);
            return asset;
        }

        public static void Deserialized(object target)
        {
            // With NonPublic, GetFields returns the runtime type's own private fields but not the
            // private fields of base classes, so those are never filled.
            foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var type = field.FieldType;
                // A field is skipped if it already has a value, or if it is private without
                // SerializeField, since Unity would not serialise it either.
                if (field.GetValue(target) != null || (!field.IsPublic && !field.IsDefined(typeof(SerializeField))))
                    continue;
                // An array becomes a length-0 array of its element type, so a null int[] becomes
                // new int[0].
                if (type.IsArray)
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    field.SetValue(target, Activator.CreateInstance(type));
                else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(target, Activator.CreateInstance(type));
            }
        }

        // An item prefab: entity, item, collider, the mesh the highlight outlines and the save tag that keeps it when it lies on the ground.
        static GameObject AddItem(Engine engine, string name, string displayName, bool ingredient, string guid)
        {
            // The prefab's object name is the item name that Prefab later searches for.
            var go = UnityHost.CreatePrefab(name);
            go.AddComponent<Entity>().DisplayName = displayName;
            var item = go.AddComponent<InventoryItem>();
            item.IsIngredient = ingredient;
            // Every item here stacks to 99.
            item.MaxStack = 99;
            // A 0.5 radius gives the collider a diameter of one unit.
            go.AddComponent<SphereCollider>().radius = 0.5f;
            // Bounds takes a size, so this 0.5-unit cube reaches 0.25 from the centre in each
            // direction.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one * 0.5f) };
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            var save = go.AddComponent<SaveDataTag>();
            (save.SaveDataType, save.PrefabGuid) = (SaveDataType.GroundItemData, guid);
            engine.SpawnablePrefabs.Add(go);
            // The guid goes into a list kept alongside SpawnablePrefabs, so the prefab and its
            // guid share an index.
            Get<List<string>>(engine, "SpawnablePrefabGuids").Add(guid);
            // The object is returned so callers can add LightItem, Spell and other components to
            // the same prefab.
            return go;
        }

        static GameObject BuildPlayerPrefab()
        {
            var go = UnityHost.CreatePrefab("Player");
            // The Player tag is set on the prefab, so every copy of it carries the tag.
            go.tag = "Player";
            go.AddComponent<Entity>().DisplayName = "Wytch";
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<Inventory>().Slots = new List<InventorySlot>();
            // Each of the four inventories gets its own empty slot list.
            go.AddComponent<HiddenPlayerInventory>().Slots = new List<InventorySlot>();
            go.AddComponent<PlayerToolInventory>().Slots = new List<InventorySlot>();
            go.AddComponent<QuestItemInventory>().Slots = new List<InventorySlot>();
            go.AddComponent<PlayerInput>();
            go.AddComponent<PlayerCharacter>();
            go.AddComponent<Health>();
            // The same two layers make up the keywords' masks.
            go.AddComponent<Player>().targetLayerMask = LayerMask.GetMask("Default", "Entity");
            // SixSided with four side bones. Idle, walk and run get 1-second animations and the
            // other five get 0.5 seconds.
            var skeleton = AddSkeleton(go, AnimationSideCount.SixSided, new[] { "front", "halffront", "halfback", "back" },
                "idle", "walk", "run", "death", "sleep", "craft_front", "flinch", "attack");
            // back_foot1 is an extra bone beside the back_foot01 and back_foot02 that AddSkeleton
            // already made.
            skeleton.AddBone("back_foot1", "back");
            // Each of these two animations fires its event 0.1 seconds before it ends: at 2.9 of 3
            // seconds and at 1.9 of 2.
            skeleton.AddAnimation("wakeup_halffront2", 3f).AddEvent(2.9f, "wakeup_end");
            skeleton.AddAnimation("defeated", 2f).AddEvent(1.9f, "defeated_end");
            // The witch's actions, each with the spine event her code acts on.
            foreach (var (action, spineEvent) in new[] { ("pickup_front", "pickup_grab"), ("interact", "interact"), ("spellcast", "spellcast"),
                ("spellcast_front", "spellcast"), ("place_front", "place"), ("throw", "throw") })
                skeleton.AddAnimation(action, 0.5f).AddEvent(0.2f, spineEvent);
            go.AddComponent<CapsuleCollider>();
            // Kinematic, so physics does not move the body.
            go.AddComponent<Rigidbody>().isKinematic = true;
            var lamp = Child(go, "Lamp");
            // The lamp starts dark, at intensity 0.
            lamp.AddComponent<Light>().intensity = 0f;
            lamp.AddComponent<PlayerLightController>();
            // The chained assignment stores the new ParticleSystem both in itemGetPFX and in a
            // local.
            var itemGet = go.GetComponent<Player>().itemGetPFX = Child(go, "ItemGetPFX").AddComponent<ParticleSystem>();
            var main = itemGet.main;
            // main returns a struct, but in Unity its setters write through to the ParticleSystem,
            // so clearing loop on this copy makes the effect play once.
            main.loop = false;
            return go;
        }

        // A Spine child: one bone per side with its feet and state-effect bones, and the named animations.
        public static Spine.SkeletonData AddSkeleton(GameObject owner, AnimationSideCount sides, string[] sideBones, params string[] animations)
        {
            // Named after its owner, so the chicken's data is named Chicken and the player's
            // Player.
            var data = new Spine.SkeletonData { Name = owner.name };
            data.AddBone("root");
            // Every skeleton has a root with a state_effects bone under it, whatever its sides.
            data.AddBone("state_effects", "root");
            foreach (var side in sideBones)
            {
                // Each side gets a bone under root, and under that its state-effects bone and two
                // feet. With front and back this gives 2 + 4 × 2 = 10 bones.
                data.AddBone(side, "root");
                data.AddBone(side + "_state_effects", side);
                data.AddBone(side + "_foot01", side);
                data.AddBone(side + "_foot02", side);
            }
            foreach (var name in animations)
                data.AddAnimation(name, name == "idle" || name == "walk" || name == "run" ? 1f : 0.5f);
            var spine = Child(owner, "Spine");
            spine.AddComponent<MeshRenderer>();
            var skeleton = spine.AddComponent<SkeletonAnimation>();
            // The data asset is created empty and given the data object directly, with no file
            // behind it.
            skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            skeleton.skeletonDataAsset.skeletonData = data;
            var animation = owner.AddComponent<SpineAnimationController>();
            animation.SkeletonAnimation = skeleton;
            animation.SideCount = sides;
            animation.StartRootAnimation = "idle";
            // The returned object is the same SkeletonData the asset holds, so bones and
            // animations the caller adds later land in the skeleton.
            return data;
        }

        // The UI canvas: UIManager and the layers and widgets the boot and game paths reach.
        static void BuildUI(GameObject engine, QuestInfoTrackerSettings trackerSettings)
        {
            // The UI tree hangs under the Engine object.
            var root = Child(engine, "UI");
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            var manager = root.AddComponent<UIManager>();
            root.AddComponent<GraphicRaycaster>();
            // UICanvasGroup sits on the UI root itself, so it covers the whole UI.
            manager.UICanvasGroup = root.AddComponent<CanvasGroup>();
            Wire(manager, "IngameCanvasGroup", "LoadingScreen", "DisplayFPS");
            // The loading screen's object gets a CanvasGroup beside whatever Wire put there.
            manager.LoadingScreen.gameObject.AddComponent<CanvasGroup>();
            Wire(manager.DisplayFPS, "display_Text");
            // Each layer is a child of root named after the layer, holding that layer's component.
            manager.GameLayer = UI<UIGame>(root, "Game");
            Wire(manager.GameLayer, "ItemBar", "ClosedBetaDisplay", "GrimoirePrompt", "GrimoireIcon", "GrimoireNotification", "InventoryPrompt",
                "InventoryIcon", "InspectorPrompt", "puppetRecallPrompt", "DayTimer", "DayTracker", "MoonPhaseImage", "GameConsole", "HealthBar",
                "QuestInfo", "NPCBarks", "itemNotificationDisplay");
            manager.GameLayer.ItemBar.gameObject.AddComponent<CanvasGroup>();
            // Each controller's button sprites; the HUD's inventory prompt shows its button.
            foreach (var sprites in new[] { manager.Prompts.xboxone_sprites, manager.Prompts.xbox360_sprites, manager.Prompts.ps4_sprites, manager.Prompts.nintendoSwitch_sprites, manager.Prompts.pc_sprites })
                sprites.Add(Sprite.Create(new Texture2D(32, 32), new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0.5f)));
            // promptImage is a child named Button under the inventory prompt.
            manager.GameLayer.InventoryPrompt.gameObject.AddComponent<InputPrompt>().promptImage = UI<Image>(manager.GameLayer.InventoryPrompt.gameObject, "Button");
            manager.GameLayer.ItemBar.LayoutGroup = UI<HorizontalLayoutGroup>(manager.GameLayer.ItemBar.gameObject, "LayoutGroup");
            // The item bar's slot prefab is set here, and the storage panel below reuses it, so
            // this must come first.
            manager.GameLayer.ItemBar.SlotPrefab = SlotPrefab();
            Wire(manager.GameLayer.ItemBar, "indicator", "Indicator", "InspectorCardPoint");
            Wire(manager.GameLayer.ItemBar.indicator, "PrimaryAction", "primaryActionText", "primaryActionImage");
            // This child is created under the indicator but not stored in any field.
            UI<Text>(manager.GameLayer.ItemBar.indicator.gameObject, "itemname");
            Wire(manager.GameLayer.itemNotificationDisplay, "canvasGroup", "notificationTemplate");
            var notice = manager.GameLayer.itemNotificationDisplay.notificationTemplate;
            // The notification template gets an icon and a text child.
            UI<Image>(notice, "Icon");
            UI<TextMeshProUGUI>(notice, "Text");
            // Templates are hidden after their children exist.
            notice.SetActive(false);
            Wire(manager.GameLayer, "GainedItemTemplate");
            UI<Image>(manager.GameLayer.GainedItemTemplate, "Icon");
            manager.GameLayer.GainedItemTemplate.SetActive(false);
            Wire(manager.GameLayer.HealthBar, "LowHealthSound", "pips");
            // Five pips are made, named Pip0 to Pip4, under the health bar's pips object.
            for (int i = 0; i < 5; i++)
                UI<Image>(manager.GameLayer.HealthBar.pips.gameObject, "Pip" + i);
            // The tracker sits on the QuestInfo object and is stored on GameLayer as well as in
            // the local.
            var tracker = manager.GameLayer.questInfoUpdate = manager.GameLayer.QuestInfo.gameObject.AddComponent<QuestInfoUpdateV2>();
            tracker.settings = trackerSettings;
            Wire(tracker, "mainCanvasGroup", "objectivesPanel", "objectivesPanelAlphaGroup", "HUDObjectiveContainerPanel", "HUDObjectiveContainerPanelAlphaGroup",
                "questRect", "questName", "newQuestPanel", "newQuestPanelAlphaGroup", "newQuestTitle", "newQuestOverlay", "newQuestAddedRect",
                "newQuestTitleRect", "newQuestPromptRect", "newQuestAddedCanvasGroup", "newQuestTitleCanvasGroup", "newQuestPromptCanvasGroup",
                "questCompletePanel", "questCompletePanelAlphaGroup", "questCompleteContentPanel", "questCompleteTitle", "questCompleteOverlay");
            UI<TextMeshProUGUI>(tracker.newQuestAddedRect.gameObject, "Text");
            // Wire finds fields by exact name, so these names are written exactly as the fields
            // are spelled.
            Wire(tracker, "newQuestAddeFlourishLeft", "newQuestAddeFlourishRight");
            // Obj_MapUsed gets an objective asset of its own, with no display name.
            tracker.Obj_MapUsed = Asset<WytchQuestObjective>("Obj_MapUsed");
            tracker.mainObjective = Objective(tracker.HUDObjectiveContainerPanel.gameObject, "Main Objective");
            tracker.emptyPool = new List<HUDObjective>();
            tracker.allHUDObjectives = new List<HUDObjective>();
            // The six sub-objective lines are named Sub Objective(1) to Sub Objective(6).
            for (int i = 1; i <= 6; i++)
                tracker.allHUDObjectives.Add(Objective(tracker.HUDObjectiveContainerPanel.gameObject, "Sub Objective(" + i + ")"));
            // subObjectives is a second list holding the same six objects, so removing from one
            // list leaves the other as it is.
            tracker.subObjectives = new List<HUDObjective>(tracker.allHUDObjectives);
            // BuildBook must come first, because the map, sack and crafting layers read
            // manager.BookLayer and would otherwise get null.
            BuildBook(root, manager);
            BuildMap(root, manager);
            BuildSack(root, manager);
            BuildCrafting(root, manager);
            var storybook = manager.StorybookLayer = UI<UIStorybook>(root, "Storybook");
            // charCount starts as an empty list.
            storybook.charCount = new List<int>();
            Wire(storybook, "BackgroundFade", "ForegroundFade", "Storybook", "displayText", "displayImage", "TextCover");
            // Both the image and the text cover get a UIDissolve.
            storybook.displayImage.gameObject.AddComponent<Coffee.UIExtensions.UIDissolve>();
            storybook.TextCover.gameObject.AddComponent<Coffee.UIExtensions.UIDissolve>();
            BuildDialog(root, manager);
            // The console's message template is a child of GameConsole and is hidden once created.
            var console = manager.GameLayer.GameConsole.ConsoleMessageTemplate = UI<TextMeshProUGUI>(manager.GameLayer.GameConsole.gameObject, "ConsoleMessage");
            console.gameObject.SetActive(false);
            // The bark template is a separate prefab, not a child of the UI.
            manager.GameLayer.NPCBarks.BarkTemplate = UnityHost.CreatePrefab("Bark");
            manager.GameLayer.NPCBarks.BarkTemplate.AddComponent<RectTransform>();
            manager.GameLayer.NPCBarks.BarkTemplate.AddComponent<Bark>().BarkText = UI<TextMeshProUGUI>(manager.GameLayer.NPCBarks.BarkTemplate, "Text");
            manager.ContainerLayer = UI<UIContainer>(root, "Container");
            Wire(manager.ContainerLayer, "Overlay", "SpellBookClosed", "StoragePanel");
            var storage = manager.ContainerLayer.StoragePanel;
            // RectTransform is filled from the panel's own object, which UI or Wire gave a
            // RectTransform.
            storage.RectTransform = storage.GetComponent<RectTransform>();
            storage.LayoutGroup = UI<GridLayoutGroup>(storage.gameObject, "LayoutGroup");
            storage.SlotPrefab = manager.GameLayer.ItemBar.SlotPrefab;
            Wire(storage, "Indicator", "InspectorCardPoint", "Title", "FitSize");
            // The container layer starts hidden through its own Hide call.
            manager.ContainerLayer.Hide();
            BuildInspector(root, manager);
            manager.MenuLayer = UI<UIMenuV2>(root, "Menu");
            Wire(manager.MenuLayer, "menuButtonsRoot", "indicator", "menuRoot", "menuHeaderText", "blackoutOverlay");
            foreach (var button in new[] { "resumeButton", "settingsButton", "feedbackButton", "exitButton" })
                Wire(manager.MenuLayer.menuButtonsRoot.GetComponent<RectTransform>(), manager.MenuLayer, button);
            // Passing the UIMenuV2 makes Settings fill IngameMenu and leave MainMenu null.
            manager.MenuLayer.MainMenuSettings = Settings(manager.MenuLayer);
            var cursorLayer = Child(root, "Cursor");
            cursorLayer.AddComponent<RectTransform>();
            // The cursor layer has an inventory of its own, with an empty slot list.
            cursorLayer.AddComponent<Inventory>().Slots = new List<InventorySlot>();
            manager.CursorLayer = cursorLayer.AddComponent<UICursor>();
            Wire(manager.CursorLayer, "SlotOnCursor");
            // The slot on the cursor gets a slot_container child.
            UI<RectTransform>(manager.CursorLayer.SlotOnCursor.gameObject, "slot_container");
            var popup = UnityHost.CreatePrefab("Popup");
            popup.AddComponent<RectTransform>();
            popup.AddComponent<Popup>();
            UI<TextMeshProUGUI>(popup, "Text");
            // popupPrefab is set through Set, which also reaches non-public fields.
            Set(UI<PopupManager>(root, "Popups"), "popupPrefab", popup);
        }

        // The book's sack page: hotbar and tool slots (filled at Start), ingredient list, cursor slot, info panel and prompts.
        static void BuildSack(GameObject root, UIManager manager)
        {
            // UISack is assigned to the manager and a local at once.
            var sack = manager.SackLayer = UI<UISack>(root, "Sack");
            // This needs BookLayer, so BuildBook has to have run.
            sack.UIBook = manager.BookLayer;
            sack.SackItemPrefab = SackIcon(UnityHost.CreatePrefab("SackItem"));
            sack.EquipmentItemPrefab = SackIcon(UnityHost.CreatePrefab("EquipmentItem"));
            Wire(sack, "SackItemParent", "sackSelectionInfo", "viewLock", "descriptionContainer", "equipmentToggle", "ingredientsToggle",
                "equipmentRect", "ingredientsRect", "equipmentViewLock", "confirmPrompt", "denyPrompt");
            sack.gridLayoutGroup = sack.SackItemParent.gameObject.AddComponent<GridLayoutGroup>();
            // Sack cells are 100×100.
            sack.gridLayoutGroup.cellSize = new Vector2(100f, 100f);
            sack.HotbarGridLayoutGroup = UI<GridLayoutGroup>(sack.equipmentRect.gameObject, "hotbarParent");
            sack.EquipmentGridLayoutGroup = UI<GridLayoutGroup>(sack.equipmentRect.gameObject, "equipmentInventoryParent");
            sack.hotbarParent = sack.HotbarGridLayoutGroup.GetComponent<RectTransform>();
            // At 600 by 100, the hotbar parent has room for one row of six 100-unit cells.
            sack.hotbarParent.sizeDelta = new Vector2(600f, 100f);
            sack.equipmentInventoryParent = sack.EquipmentGridLayoutGroup.GetComponent<RectTransform>();
            sack.descriptionContainer.gameObject.AddComponent<CanvasGroup>();
            foreach (var prompt in new[] { sack.confirmPrompt, sack.denyPrompt })
                prompt.promptText = UI<TextMeshProUGUI>(prompt.gameObject, "Text");
            sack.equipmentItems = new List<SackItemIconDisplay>();
            sack.hotbarItems = new List<SackItemIconDisplay>();
            sack.toolInventoryItems = new List<SackItemIconDisplay>();
            sack.cursorItem = SackIcon(Child(sack.gameObject, "cursorItem")).GetComponent<SackItemIconDisplay>();
            sack.cursorInventory = sack.cursorItem.gameObject.AddComponent<Inventory>();
            // The cursor inventory holds exactly one slot, so the cursor can carry one stack.
            sack.cursorInventory.Slots = new List<InventorySlot> { new InventorySlot() };
            // Neither toggle passes arguments, so ToggleOnCall looks up SwitchToEquipment and
            // SwitchToIngredients with no parameters.
            OnToggle(sack.equipmentToggle, sack, nameof(UISack.SwitchToEquipment));
            OnToggle(sack.ingredientsToggle, sack, nameof(UISack.SwitchToIngredients));
            // Only the direct children are hidden. The sack object stays active, and so do the
            // ToggleOnCall components that OnToggle put on it.
            foreach (Transform child in sack.transform)
                child.gameObject.SetActive(false);
        }

        // The book's crafting page: a row of spell and of reagent slots, the recipe card (item, ingredient slots and their locations), the craft button.
        static void BuildCrafting(GameObject root, UIManager manager)
        {
            // The crafting page also reads BookLayer, so BuildBook has to have run.
            var crafting = manager.CraftingNewLayer = UI<UICraftingNew>(root, "Crafting");
            crafting.UIBook = manager.BookLayer;
            Wire(crafting, "CraftingSound", "GridPanel", "CardPanel", "animationOverlay", "animationPoint", "movingIconParent");
            for (int i = 0; i < 6; i++)
                crafting.spellElements.Add(CraftingIcon<CraftingItemIconDisplay>(crafting.GridPanel.gameObject, "Spell" + i));
            for (int i = 0; i < 5; i++)
                crafting.reagentElements.Add(CraftingIcon<CraftingItemIconDisplay>(crafting.GridPanel.gameObject, "Reagent" + i));
            // The card info panel and the craft button are children of the card panel but are
            // stored on the crafting component.
            Wire(crafting.CardPanel, crafting, "CardInfoPanel", "craftButton");
            foreach (var panel in new[] { crafting.GridPanel, crafting.CardPanel, crafting.CardInfoPanel })
                panel.gameObject.AddComponent<CanvasGroup>();
            Wire(crafting.CardInfoPanel, crafting, "InspectorPanel", "iconBackFill", "ingredientsPanelCG", "namePanel", "locationCG");
            Wire(crafting.InspectorPanel, "displayText", "displayLore", "displayIcon");
            for (int i = 0; i < 4; i++)
                crafting.ingredientsSlots.Add(CraftingIcon<CraftingIngredientIconDisplay>(crafting.ingredientsPanelCG.gameObject, "Ingredient" + i));
            Wire(crafting.namePanel, crafting, "ingredientName", "ingredientSelectButton");
            for (int i = 0; i < 3; i++)
            {
                // There are three location entries, each with its own text and icon.
                var location = UI<IconDisplay>(crafting.locationCG.gameObject, "Location" + i);
                Wire(location, "displayText", "displayIcon");
                crafting.locations.Add(location);
            }
            crafting.craftButton.gameObject.AddComponent<Image>();
            // The craft button's Image, MBButton and CanvasGroup all sit on its own object.
            crafting.craftMBButton = crafting.craftButton.gameObject.AddComponent<MBButton>();
            crafting.craftButtonCanvasGroup = crafting.craftButton.gameObject.AddComponent<CanvasGroup>();
            Wire(crafting.craftButton, crafting, "craftButtonPrompt", "craftButtonFill");
            Wire(crafting.movingIconParent, crafting, "movingIcon");
            Wire(crafting.movingIcon, crafting, "movingIconImage");
            // The moving icon is hidden like the other children.
            crafting.movingIcon.gameObject.SetActive(false);
            foreach (Transform child in crafting.transform)
                child.gameObject.SetActive(false);
        }

        // A crafting book slot: border image and button, highlight border, the item icon and its amount; a recipe slot also has its craft fill and new-recipe ping.
        static T CraftingIcon<T>(GameObject parent, string name) where T : IconDisplay
        {
            var icon = UI<T>(parent, name);
            // The slot's border image and button sit on the slot's own object.
            icon.borderImage = icon.gameObject.AddComponent<Image>();
            icon.mbButton = icon.gameObject.AddComponent<MBButton>();
            Wire(icon, "highlightBorder", "displayIcon", "displayAmount");
            icon.highlightBorderImage = icon.highlightBorder.gameObject.AddComponent<Image>();
            // The rect fields come from the Image and text components Wire just created.
            icon.iconRectTransform = icon.displayIcon.rectTransform;
            icon.displayAmountRect = icon.displayAmount.rectTransform;
            // The test is on the runtime type, so an ingredient slot gets borderFill and
            // notification only if its class derives from CraftingItemIconDisplay.
            if (icon is CraftingItemIconDisplay recipe)
            {
                Wire(recipe, "borderFill", "notification");
                // The new-recipe ping starts hidden.
                recipe.notification.gameObject.SetActive(false);
            }
            return icon;
        }

        // The dialog layer: speaker title, line text, response prompt and template, the two portraits and the dissolve mask.
        static void BuildDialog(GameObject root, UIManager manager)
        {
            var dialog = manager.DialogLayer = UI<UIDialog>(root, "Dialog");
            // This is a separate DialogueSettings asset from the file of the same name, not an
            // Engine field's copy.
            dialog.settings = (DialogueSettings)LoadSettings(typeof(DialogueSettings));
            Wire(dialog, "TitleRect", "TitleText", "ResponsePromptRect", "ResponsePromptText", "Overlay", "PortraitLeft", "PortraitLeft_Image", "PortraitRight",
                "PortraitRight_Image", "DissolveMask", "DissolveMaskContainer", "PortraitRightGoal", "PortraitLeftGoal", "DialogueBox", "SpellBook",
                "ResponseTemplate", "DialogText", "ContinuePrompt");
            // DissolveMask is a GameObject field, so UIDissolve is added onto it directly.
            dialog.DissolveMask.AddComponent<Coffee.UIExtensions.UIDissolve>();
            dialog.ResponseTemplate.gameObject.AddComponent<CanvasGroup>();
            Wire(dialog.ResponseTemplate, "Text", "Icon", "Highlighted");
            // Every direct child of the dialog starts hidden, the dialog object itself stays
            // active.
            foreach (Transform child in dialog.transform)
                child.gameObject.SetActive(false);
        }

        // A toggle's inspector-set On Value Changed call, stored as Unity stores it (target, method name and its int arguments, if any): runs the method when it turns on.
        public class ToggleOnCall : MonoBehaviour
        {
            public Toggle Toggle;
            public MonoBehaviour Target;
            public string Method;
            public int[] Arguments;

            void Awake()
            {
                // The parameter list is one int per argument: SelectTab with one argument is
                // looked up as SelectTab(int), and no arguments means a parameterless method. This
                // GetMethod overload finds only public methods.
                var method = Target.GetType().GetMethod(Method, Array.ConvertAll(Arguments, a => typeof(int)));
                Toggle.onValueChanged.AddListener(on =>
                {
                    // Turning the toggle off calls nothing, so each time the toggle turns on, the
                    // method runs once.
                    if (on)
                        method.Invoke(Target, Array.ConvertAll(Arguments, a => (object)a));
                });
            }
        }

        // The call is kept on the target's object, awake from the start, as the toggle's own serialised call would be.
        static void OnToggle(Toggle toggle, MonoBehaviour target, string method, params int[] arguments)
        {
            // The component goes on the target's object, not the toggle's. Its fields are set
            // right after it is added.
            var call = target.gameObject.AddComponent<ToggleOnCall>();
            (call.Toggle, call.Target, call.Method, call.Arguments) = (toggle, target, method, arguments);
        }

        // A sack slot view: border image and button, the item icon and its amount.
        static GameObject SackIcon(GameObject go)
        {
            // The RectTransform is added first, before the icon's Image and TextMeshPro children.
            go.AddComponent<RectTransform>();
            var icon = go.AddComponent<SackItemIconDisplay>();
            icon.borderImage = go.AddComponent<Image>();
            icon.mbButton = go.AddComponent<MBButton>();
            // The icon and amount views are children named Icon and Amount.
            icon.displayIcon = UI<Image>(go, "Icon");
            icon.iconRectTransform = icon.displayIcon.GetComponent<RectTransform>();
            icon.displayAmount = UI<TextMeshProUGUI>(go, "Amount");
            icon.displayAmountRect = icon.displayAmount.GetComponent<RectTransform>();
            return go;
        }

        // The book's map page: map image with its fog mask, icon layer with the player's icon, cursor, info pane and title.
        static void BuildMap(GameObject root, UIManager manager)
        {
            // Unlike the other pages, the map is made with Child and its own RectTransform, so
            // CreateFogMask and UIMap can share one object.
            var go = Child(root, "Map");
            go.AddComponent<RectTransform>();
            var fog = go.AddComponent<CreateFogMask>();
            // The fog mask gets a new ComputeShader and a Material with a null shader.
            fog.Shader = new ComputeShader();
            fog.Material = new Material((Shader)null);
            var map = manager.MapLayer = go.AddComponent<UIMap>();
            map.UIBook = manager.BookLayer;
            Wire(map, "MapRoot", "MapRect", "MapIconLayer", "MapFrame", "NoDataFoundWarning", "Cursor", "MapPinTemplate", "OverlayImage", "mapTitle", "infoPane");
            // Both rects are 1024 square, the size of the sprite AddMap creates.
            map.MapRect.sizeDelta = map.MapIconLayer.sizeDelta = new Vector2(1024f, 1024f);
            Wire(map.MapRect, map, "MapImage");
            fog.MapImage = map.MapImage;
            // The map image draws with the fog mask's own material object, so changes to that
            // material show on the map.
            map.MapImage.material = fog.Material;
            var iconLayer = map.MapIconLayer.gameObject.AddComponent<MapIconLayer>();
            (iconLayer.selfRect, iconLayer.mapRect) = (map.MapIconLayer, map.MapRect);
            map.MapIconParent = map.MapIconLayer;
            Wire(map.MapIconLayer, map, "PlayerIcon");
            // With both anchors at zero, the player icon's position is measured from the icon
            // layer's bottom-left corner.
            map.PlayerIcon.GetComponent<RectTransform>().anchorMin = map.PlayerIcon.GetComponent<RectTransform>().anchorMax = Vector2.zero;
            Wire(map.infoPane, "container", "entityName", "description", "entityIcon");
            map.infoPane.container.gameObject.AddComponent<CanvasGroup>();
            // The map object stays active while its direct children start hidden.
            foreach (Transform child in go.transform)
                child.gameObject.SetActive(false);
        }

        // The inspector: its cursor (ring, eye per act), close button, and the card with name, lore, weakness text and weakness list.
        static void BuildInspector(GameObject root, UIManager manager)
        {
            var inspector = manager.InspectorLayer = UI<UIInspector>(root, "Inspector");
            // cardDismissDistance is set to 300.
            inspector.cardDismissDistance = 300f;
            Wire(inspector, "Cursor", "InspectorCard", "closeButton");
            var cursor = inspector.CursorLogic = inspector.Cursor.gameObject.AddComponent<InspectorCursor>();
            Wire(cursor, "ringRect", "eyeRect");
            cursor.eyeTypes = new List<GameObject>();
            // The eye children are named eye_act1 to eye_act3 under eyeRect.
            for (int i = 1; i <= 3; i++)
                cursor.eyeTypes.Add(Child(cursor.eyeRect.gameObject, "eye_act" + i));
            var card = inspector.InspectorCard;
            Wire(card, "inspectorName");
            // The lore and weakness texts each sit one level down, inside a container of their
            // own.
            card.loreText = UI<TextMeshProUGUI>(UI<RectTransform>(card.gameObject, "lore").gameObject, "loreText");
            card.weaknessText = UI<TextMeshProUGUI>(UI<RectTransform>(card.gameObject, "weakness").gameObject, "weaknessText");
            // vulnerabilities is a grandchild inside vulnerabilities_container, and the card
            // stores its GameObject.
            card.vulnerabilities = UI<RectTransform>(UI<RectTransform>(card.gameObject, "vulnerabilities_container").gameObject, "vulnerabilities").gameObject;
            card.inspectorCursor = inspector.Cursor;
            // The weakness template carries InspectorCardWeakness along with highlight, icon and
            // name children, and it starts hidden.
            card.weakness_template = UI<InspectorCardWeakness>(card.gameObject, "inspectorcard_weakness_template").gameObject;
            UI<RectTransform>(card.weakness_template, "highlight");
            UI<Image>(card.weakness_template, "icon");
            UI<TextMeshProUGUI>(card.weakness_template, "name");
            card.weakness_template.SetActive(false);
            // The card and the close button start hidden while the cursor stays visible.
            card.gameObject.SetActive(false);
            inspector.closeButton.gameObject.SetActive(false);
        }

        // The book (tab toggles, cover) and its journal page: quest list, objective list and their templates.
        static void BuildBook(GameObject root, UIManager manager)
        {
            var book = manager.BookLayer = UI<UIBook>(root, "Book");
            Wire(book, "CraftingToggle", "InventoryToggle", "MapToggle", "JournalToggle", "closeButton", "BookCoverGO", "BookContent");
            // One ToggleGroup on the book holds all four tabs.
            var tabs = book.gameObject.AddComponent<ToggleGroup>();
            var toggles = new[] { book.CraftingToggle, book.InventoryToggle, book.MapToggle, book.JournalToggle };
            for (int i = 0; i < toggles.Length; i++)
            {
                toggles[i].group = tabs;
                // Each tab passes its index, so the tabs map to 0 Crafting, 1 Inventory, 2 Map and
                // 3 Journal: turning on MapToggle calls SelectTab(2).
                OnToggle(toggles[i], book, nameof(UIBook.SelectTab), i);
            }
            var journal = manager.JournalLayer = UI<UIJournal>(root, "Journal");
            // The journal is a sibling of the book under root and keeps a reference to it.
            journal.UIBook = book;
            journal.emptyJournalSlots = new List<JournalObjective>();
            Wire(journal, "QuestListIndicator", "QuestEntryListParent", "questViewLock", "QuestListScrollRect", "ObjectiveListIndicator",
                "ObjectiveList", "QuestInfoTitle", "QuestInfoIcon", "ObjectiveListContainer", "objectiveViewLock", "questToggleGroup", "ItemList");
            Wire(journal.QuestEntryListParent, journal, "InProgressQuestEntryListRect", "CompletedQuestEntryListRect");
            // The vertical layout sits on the quest list's parent.
            journal.QuestListLayoutGroup = journal.QuestEntryListParent.gameObject.AddComponent<VerticalLayoutGroup>();
            Wire(journal.ObjectiveList, journal, "MainObjectiveListRect", "CompletedObjectiveListRect");
            journal.ObjectiveList.gameObject.AddComponent<CanvasGroup>();
            // The scroll bar is the one field stored through ObjectiveScroll; that child is not
            // kept anywhere.
            Wire(UI<RectTransform>(journal.gameObject, "ObjectiveScroll"), journal, "ObjectiveScrollBar");
            var templates = UI<RectTransform>(journal.gameObject, "Templates");
            // All four templates sit under Templates, so the loop at the end can hide them
            // together.
            Wire(templates, journal, "QuestEntryTemplate", "NoQuestTemplate", "QuestInfoObjectiveTemplate", "CollectedItemTemplate");
            var entry = journal.QuestEntryTemplate.gameObject.AddComponent<JournalQuestEntry>();
            entry.gameObject.AddComponent<CanvasGroup>();
            Wire(entry, "questIcon", "questName", "box", "trackedText", "prompt", "underline", "mbButton", "mbButtonPrompt");
            // trackedText is a prompt, and its text is a child named Text.
            entry.trackedText.promptText = UI<TextMeshProUGUI>(entry.trackedText.gameObject, "Text");
            journal.QuestInfoObjectiveTemplate.gameObject.AddComponent<Image>();
            journal.QuestInfoObjectiveTemplate.gameObject.AddComponent<MBButton>();
            var objective = journal.QuestInfoObjectiveTemplate.gameObject.AddComponent<JournalObjective>();
            // addedInfo starts as an empty list.
            objective.addedInfo = new List<ObjectiveInfo>();
            Wire(objective, "ObjectiveTitleText", "ObjectiveStatusIcon", "ObjectiveStatusCheck", "back", "ObjectiveBodyRectTransform", "ObjectiveInfoPrefab", "spacer", "subLine", "completionIcon");
            journal.CollectedItemTemplate.gameObject.AddComponent<JournalItem>();
            // Hiding only the templates leaves the journal and its lists active.
            foreach (Transform template in templates.transform)
                template.gameObject.SetActive(false);
        }

        // A line of the quest HUD: its text, check mark, item icon and progress bar.
        static HUDObjective Objective(GameObject parent, string name)
        {
            // UI gives the objective a RectTransform, which is stored next.
            var objective = UI<HUDObjective>(parent, name);
            objective.rectTransform = objective.GetComponent<RectTransform>();
            objective.canvasGroup = objective.gameObject.AddComponent<CanvasGroup>();
            // checkAnimation starts with no frames.
            objective.checkAnimation = new List<Sprite>();
            Wire(objective, "objectiveText", "checkMark", "ItemIcon", "animationSlider", "progress", "fillBar", "progressionValue");
            return objective;
        }

        // An inventory slot view: a button with the item icon under "Mask" and the quantity text.
        static GameObject SlotPrefab()
        {
            // The slot is a prefab, and it is copied for each slot.
            var go = UnityHost.CreatePrefab("Slot");
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<MBButton>();
            go.AddComponent<ItemContainerGridItem>();
            // The icon sits two levels down, at Slot/Mask/Icon, while Quantity sits directly under
            // Slot.
            UI<Image>(UI<RectTransform>(go, "Mask").gameObject, "Icon");
            UI<TextMeshProUGUI>(go, "Quantity");
            return go;
        }

        // A UI child (RectTransform) holding a T.
        static T UI<T>(GameObject parent, string name) where T : Component
        {
            var go = Child(parent, name);
            // Adding a RectTransform replaces the plain Transform, so a RectTransform request
            // returns that one instead of adding a second.
            go.AddComponent<RectTransform>();
            return typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
        }

        // Fills each named reference of a component with a new UI child holding the field's type, as the prefab's inspector would.
        static void Wire(Component owner, params string[] fields)
        {
            // Using the same component as parent and owner puts the children under the component's
            // own object.
            Wire(owner, owner, fields);
        }

        static void Wire(Component parent, Component owner, params string[] fields)
        {
            foreach (var name in fields)
            {
                // The field is looked up on the owner's runtime type, public or not, and must
                // exist under exactly this name.
                var field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                // Each field gets a child of the same name.
                var go = Child(parent.gameObject, name);
                go.AddComponent<RectTransform>();
                // An MBButton field's object gets an Image before the button component.
                if (typeof(MBButton).IsAssignableFrom(field.FieldType)) go.AddComponent<Image>();
                // A GameObject field gets the child itself and a RectTransform field gets its
                // transform, which is a RectTransform since the previous line added it. Any other
                // field gets a new component of its declared type.
                object value = field.FieldType == typeof(GameObject) ? go : field.FieldType == typeof(RectTransform) ? go.transform : go.AddComponent(field.FieldType);
                if (value is UIButton button)
                {
                    // UIButton fields are given their rect and a CanvasGroup at once, and a menu
                    // button also gets a label child.
                    button.rectTransform = (RectTransform)go.transform;
                    button.canvasGroup = go.AddComponent<CanvasGroup>();
                    if (button is UIButtonMenu menuButton)
                        menuButton.label = UI<TextMeshProUGUI>(go, "label");
                }
                // The value is stored only after the child is complete.
                field.SetValue(owner, value);
            }
        }

        static GameObject BuildGameDataInitializer(GameObject engine)
        {
            var root = Child(engine, "GameDataInitializer");
            // Two children are made, named default and witchhouse_house, each holding a scene
            // object and a map object.
            foreach (var scene in new[] { "default", WitchHouse })
            {
                var s = Child(root, scene);
                var props = Child(s, "scene").AddComponent<SceneProperties>();
                Child(s, "map").AddComponent<MapInformation>();
                // Only the witch house gets the same display name and inside flag that
                // BuildWitchHouse gives its scene's SceneProperties.
                if (scene == WitchHouse)
                {
                    props.DisplayName = "Witch House";
                    props.IsInside = true;
                }
            }
            return root;
        }

        static GameObject Child(GameObject parent, string name)
        {
            // Names are not checked: two children of one parent can share a name.
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        // A settings asset as Unity would load it: the class's defaults, then the values in src/Assets/Settings/{name}.json.
        static ScriptableObject LoadSettings(Type type)
        {
            var asset = ScriptableObject.CreateInstance(type);
            // The asset is named after its class, and the JSON file is found by the same name.
            asset.name = type.Name;
            // Deserialized runs first so the class's defaults are complete, with empty lists and
            // created classes; the JSON only overwrites what it names.
            Deserialized(asset);
            // The path is the program's folder plus Settings and the class name: CameraSettings is
            // read from Settings/CameraSettings.json there.
            string path = Path.Combine(AppContext.BaseDirectory, "Settings", type.Name + ".json");
            // With no file, the asset keeps only its defaults.
            if (File.Exists(path))
                JsonConvert.PopulateObject(File.ReadAllText(path), asset, new JsonSerializerSettings { ContractResolver = new AssetFields() });
            return asset;
        }

        // Unity's serialiser: an asset's values are its fields, private ones included.
        sealed class AssetFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                // The members are the type's fields, public and private, and properties are
                // ignored, as in Unity's serialiser.
                return new List<MemberInfo>(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                // Forcing Writable lets Json.NET set fields it would otherwise skip as read-only,
                // so every field named in the file is filled.
                property.Writable = true;
                return property;
            }
        }

        public static void Set(object target, string field, object value)
        {
            // The field is found by name on the target's runtime type, public or not.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        static T Get<T>(object target, string field)
        {
            // For a reference-type field this returns the field's own object, so adding to a list
            // got this way changes the target's list.
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }
    }
}
