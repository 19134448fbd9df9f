using System;
using System.Collections.Generic;
using System.IO;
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
        public const string MainMenu = "MainMenu", WitchHouse = "witchhouse_house";

        static GameObject enginePrefab;

        // Registers the scenes (MainMenu, witchhouse_house) and the resources the game loads by path.
        public static void Register()
        {
            var rewired = UnityHost.CreatePrefab("Rewired Input Manager");
            rewired.AddComponent<InputManager>();
            UnityHost.RegisterResource("Rewired Input Manager", rewired);
            enginePrefab = BuildEnginePrefab();
            UnityHost.RegisterScene(MainMenu, () => AddGameEngine());
            UnityHost.RegisterScene(WitchHouse, BuildWitchHouse);
        }

        // Loads the first scene and runs frames until the Engine is initialised and the scene ready.
        public static void Boot(string scene = WitchHouse, int maxFrames = 600)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            for (int i = 0; i < maxFrames && !(Engine.Instance != null && Engine.Instance.IsInitialized && (scene == MainMenu || Engine.Instance.IsReady)); i++)
                UnityHost.RunFrame();
        }

        // Every scene holds a GameEngine; the first one creates the persistent Engine from its prefab.
        static GameEngine AddGameEngine()
        {
            var go = new GameObject("GameEngine");
            go.SetActive(false);
            go.AddComponent<GameEngine>().EnginePrefab = enginePrefab.GetComponent<Engine>();
            go.SetActive(true);
            return go.GetComponent<GameEngine>();
        }

        static void BuildWitchHouse()
        {
            AddGameEngine();
            new GameObject("_PlayerStart").transform.position = new Vector3(2f, 0f, 3f);
            var props = new GameObject("SceneProperties").AddComponent<SceneProperties>();
            props.DisplayName = "Witch House";
            props.IsInside = true;
            Instantiate("item_ing_twig", new Vector3(4f, 0f, 1f));
            Instantiate("item_ing_twig", new Vector3(-3f, 0f, 2f));
            Instantiate("item_ing_mushroom", new Vector3(1f, 0f, -2f));
            var chicken = new GameObject("Chicken");
            chicken.SetActive(false);
            chicken.transform.position = new Vector3(-2f, 0f, -3f);
            chicken.AddComponent<Entity>().DisplayName = "Chicken";
            chicken.AddComponent<NavMeshAgent>();
            chicken.AddComponent<Inventory>().Slots = new List<InventorySlot>();
            chicken.AddComponent<Chicken>();
            AddSkeleton(chicken, AnimationSideCount.FourSided, new[] { "front", "back" }, "idle", "walk", "run", "eat", "peck", "sleep", "death");
            chicken.SetActive(true);
        }

        static GameObject Instantiate(string item, Vector3 at)
        {
            var go = UnityEngine.Object.Instantiate(enginePrefab.GetComponent<Engine>().SpawnablePrefabs.Find(p => p.name == item));
            go.transform.position = at;
            return go;
        }

        static GameObject BuildEnginePrefab()
        {
            var go = UnityHost.CreatePrefab("Engine");
            var engine = go.AddComponent<Engine>();
            foreach (var field in typeof(Engine).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (field.FieldType == typeof(ScriptableObject) && field.Name.EndsWith("Prefab"))
                    field.SetValue(engine, LoadSettings(typeof(Engine).Assembly.GetType("Wytchwood." + field.Name.Substring(0, field.Name.Length - 6))));
            Set(engine, "PlayerPrefab", BuildPlayerPrefab());
            var quest = UnityHost.CreatePrefab("QuestSpecialEvents");
            quest.AddComponent<QuestSpecialEvents>();
            Set(engine, "QuestSpecialEventsPrefab", quest);
            engine.GameDataInitializer = BuildGameDataInitializer(go);
            var findGoat = Asset<WytchQuestObjective>("Obj_FindGoat", "Find the goat");
            var visitForest = Asset<WytchQuestObjective>("Obj_VisitForest", "Visit the forest");
            AddQuest(engine, "QuestGoat", "The Goat", "5d0c8a3e-7b21-4f6a-9c4e-2a8b1f3d6e70", findGoat, visitForest);
            var castReady = UnityHost.CreatePrefab("castready");
            var castReadySettings = castReady.AddComponent<ParticleEffectSettings>();
            castReadySettings.ParticleSystem = castReady.AddComponent<ParticleSystem>();
            engine.ParticleEffectSettingsPrefabs.Add(castReadySettings);
            BuildUI(go, (QuestInfoTrackerSettings)Get<ScriptableObject>(engine, "QuestInfoTrackerSettingsPrefab"));
            go.GetComponentInChildren<UIGame>(true).Obj_FindGoat = findGoat;
            go.GetComponentInChildren<UIGame>(true).Obj_VisitForest = visitForest;
            var cameras = Child(go, "Cameras");
            Child(cameras, "_CameraTarget").AddComponent<CameraTarget>();
            var camera = Child(cameras, "Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<ObjectVisibility>();
            camera.AddComponent<WytchCamera>().CameraComponent = camera.AddComponent<Camera>();
            Child(go, "ParticleEffectManager").AddComponent<ParticleEffectManager>();
            Child(go, "RenderEvents").AddComponent<RenderEvents>();
            Child(go, "AreaManager").AddComponent<AreaManager>();
            var cursor = Child(go, "Cursor");
            cursor.AddComponent<PlayerMouse>();
            Wire(cursor.AddComponent<CursorManager>(), "cursor");
            var audio = Child(go, "WytchAudio").AddComponent<WytchAudio>();
            foreach (var group in new[] { "MasterGroup", "MusicGroup", "EffectsGroup", "GameGroup", "UIGroup", "AmbientGroup" })
                Set(audio, group, new AudioMixerGroup { name = group });
            AddItem(engine, "item_ing_twig", "Twig", true, "8b1d6f5e-2a44-4c1e-9d1b-0a3c5e7f9b21");
            AddItem(engine, "item_ing_mushroom", "Mushroom", true, "3f6a2c4d-5b7e-4d8f-a1c2-9e0b4d6f8a13");
            AddItem(engine, "item_tool_fireflyLamp", "Firefly Lantern", false, "c2e4a6b8-1d3f-4a5c-8e7b-6d9f0a2c4e35");
            ((SpecialItems)Get<ScriptableObject>(engine, "SpecialItemsPrefab")).FireflyLantern = engine.SpawnablePrefabs[2].GetComponent<InventoryItem>();
            return go;
        }

        static void AddQuest(Engine engine, string name, string displayName, string guid, params WytchQuestObjective[] objectives)
        {
            var quest = Asset<WytchQuest>(name, displayName);
            quest.ObjectiveSequence.AddRange(objectives);
            engine.WytchQuests.Add(quest);
            Get<List<string>>(engine, "WytchQuestGuids").Add(guid);
        }

        // An asset as Unity loads it: serialised lists empty rather than null, serialisable classes created.
        static T Asset<T>(string name, string displayName = null) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            Deserialized(asset);
            asset.GetType().GetField("DisplayName")?.SetValue(asset, displayName);
            return asset;
        }

        static void Deserialized(object target)
        {
            foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var type = field.FieldType;
                if (field.GetValue(target) != null || (!field.IsPublic && !field.IsDefined(typeof(SerializeField))))
                    continue;
                if (type.IsArray)
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    field.SetValue(target, Activator.CreateInstance(type));
                else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                    field.SetValue(target, Activator.CreateInstance(type));
            }
        }

        static void AddItem(Engine engine, string name, string displayName, bool ingredient, string guid)
        {
            var go = UnityHost.CreatePrefab(name);
            go.AddComponent<Entity>().DisplayName = displayName;
            var item = go.AddComponent<InventoryItem>();
            item.IsIngredient = ingredient;
            item.MaxStack = 99;
            go.AddComponent<SphereCollider>().radius = 0.5f;
            engine.SpawnablePrefabs.Add(go);
            Get<List<string>>(engine, "SpawnablePrefabGuids").Add(guid);
        }

        static GameObject BuildPlayerPrefab()
        {
            var go = UnityHost.CreatePrefab("Player");
            go.tag = "Player";
            go.AddComponent<Entity>().DisplayName = "Wytch";
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<Health>();
            go.AddComponent<Inventory>().Slots = new List<InventorySlot>();
            go.AddComponent<HiddenPlayerInventory>().Slots = new List<InventorySlot>();
            go.AddComponent<PlayerToolInventory>().Slots = new List<InventorySlot>();
            go.AddComponent<QuestItemInventory>().Slots = new List<InventorySlot>();
            go.AddComponent<PlayerInput>();
            go.AddComponent<PlayerCharacter>();
            go.AddComponent<Player>();
            AddSkeleton(go, AnimationSideCount.SixSided, new[] { "front", "halffront", "halfback", "back" },
                "idle", "walk", "run", "death", "sleep", "cast", "pickup", "interact", "place", "throw", "flinch", "attack").AddBone("back_foot1", "back");
            return go;
        }

        // A Spine child: one bone per side with its feet and state-effect bones, and the named animations.
        static Spine.SkeletonData AddSkeleton(GameObject owner, AnimationSideCount sides, string[] sideBones, params string[] animations)
        {
            var data = new Spine.SkeletonData { Name = owner.name };
            data.AddBone("root");
            data.AddBone("state_effects", "root");
            foreach (var side in sideBones)
            {
                data.AddBone(side, "root");
                data.AddBone(side + "_state_effects", side);
                data.AddBone(side + "_foot01", side);
                data.AddBone(side + "_foot02", side);
            }
            foreach (var name in animations)
                data.AddAnimation(name, name == "idle" || name == "walk" || name == "run" ? 1f : 0.5f);
            var spine = Child(owner, "Spine");
            var skeleton = spine.AddComponent<SkeletonAnimation>();
            skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            skeleton.skeletonDataAsset.skeletonData = data;
            var animation = spine.AddComponent<SpineAnimationController>();
            animation.SkeletonAnimation = skeleton;
            animation.SideCount = sides;
            animation.StartRootAnimation = "idle";
            return data;
        }

        // The UI canvas: UIManager and the layers and widgets the boot and game paths reach.
        static void BuildUI(GameObject engine, QuestInfoTrackerSettings trackerSettings)
        {
            var root = Child(engine, "UI");
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            var manager = root.AddComponent<UIManager>();
            root.AddComponent<GraphicRaycaster>();
            manager.UICanvasGroup = root.AddComponent<CanvasGroup>();
            Wire(manager, "IngameCanvasGroup", "LoadingScreen", "DisplayFPS");
            manager.LoadingScreen.gameObject.AddComponent<CanvasGroup>();
            manager.GameLayer = UI<UIGame>(root, "Game");
            Wire(manager.GameLayer, "ItemBar", "ClosedBetaDisplay", "GrimoirePrompt", "GrimoireIcon", "GrimoireNotification", "InventoryPrompt",
                "InventoryIcon", "InspectorPrompt", "puppetRecallPrompt", "DayTimer", "DayTracker", "MoonPhaseImage", "GameConsole", "HealthBar",
                "QuestInfo", "NPCBarks", "itemNotificationDisplay");
            manager.GameLayer.ItemBar.gameObject.AddComponent<CanvasGroup>();
            manager.GameLayer.ItemBar.LayoutGroup = UI<HorizontalLayoutGroup>(manager.GameLayer.ItemBar.gameObject, "LayoutGroup");
            manager.GameLayer.ItemBar.SlotPrefab = SlotPrefab();
            Wire(manager.GameLayer.ItemBar, "indicator", "Indicator");
            Wire(manager.GameLayer.ItemBar.indicator, "PrimaryAction", "primaryActionText", "primaryActionImage");
            UI<Text>(manager.GameLayer.ItemBar.indicator.gameObject, "itemname");
            Wire(manager.GameLayer.itemNotificationDisplay, "canvasGroup");
            Wire(manager.GameLayer.HealthBar, "LowHealthSound");
            var tracker = manager.GameLayer.questInfoUpdate = manager.GameLayer.QuestInfo.gameObject.AddComponent<QuestInfoUpdateV2>();
            tracker.settings = trackerSettings;
            Wire(tracker, "mainCanvasGroup", "objectivesPanel", "objectivesPanelAlphaGroup", "HUDObjectiveContainerPanel", "HUDObjectiveContainerPanelAlphaGroup",
                "questRect", "questName", "newQuestPanel", "newQuestPanelAlphaGroup", "newQuestTitle", "newQuestOverlay", "newQuestAddedRect",
                "newQuestTitleRect", "newQuestPromptRect", "newQuestAddedCanvasGroup", "newQuestTitleCanvasGroup", "newQuestPromptCanvasGroup",
                "questCompletePanel", "questCompletePanelAlphaGroup", "questCompleteContentPanel", "questCompleteTitle", "questCompleteOverlay");
            UI<TextMeshProUGUI>(tracker.newQuestAddedRect.gameObject, "Text");
            manager.ContainerLayer = UI<UIContainer>(root, "Container");
            Wire(manager.ContainerLayer, "StoragePanel");
            manager.ContainerLayer.StoragePanel.gameObject.SetActive(false);
            manager.MenuLayer = UI<UIMenuV2>(root, "Menu");
            Wire(manager.MenuLayer, "menuButtonsRoot", "indicator");
            foreach (var button in new[] { "resumeButton", "settingsButton", "feedbackButton", "exitButton" })
                Wire(manager.MenuLayer.menuButtonsRoot.GetComponent<RectTransform>(), manager.MenuLayer, button);
            var cursorLayer = Child(root, "Cursor");
            cursorLayer.AddComponent<RectTransform>();
            cursorLayer.AddComponent<Inventory>().Slots = new List<InventorySlot>();
            manager.CursorLayer = cursorLayer.AddComponent<UICursor>();
            Wire(manager.CursorLayer, "SlotOnCursor");
            UI<RectTransform>(manager.CursorLayer.SlotOnCursor.gameObject, "slot_container");
        }

        // An inventory slot view: a button with the item icon under "Mask" and the quantity text.
        static GameObject SlotPrefab()
        {
            var go = UnityHost.CreatePrefab("Slot");
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<ItemContainerGridItem>();
            UI<Image>(UI<RectTransform>(go, "Mask").gameObject, "Icon");
            UI<TextMeshProUGUI>(go, "Quantity");
            return go;
        }

        // A UI child (RectTransform) holding a T.
        static T UI<T>(GameObject parent, string name) where T : Component
        {
            var go = Child(parent, name);
            go.AddComponent<RectTransform>();
            return typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
        }

        // Fills each named reference of a component with a new UI child holding the field's type, as the prefab's inspector would.
        static void Wire(Component owner, params string[] fields)
        {
            Wire(owner, owner, fields);
        }

        static void Wire(Component parent, Component owner, params string[] fields)
        {
            foreach (var name in fields)
            {
                var field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                var go = Child(parent.gameObject, name);
                go.AddComponent<RectTransform>();
                object value = field.FieldType == typeof(GameObject) ? go : field.FieldType == typeof(RectTransform) ? go.transform : go.AddComponent(field.FieldType);
                field.SetValue(owner, value);
            }
        }

        static GameObject BuildGameDataInitializer(GameObject engine)
        {
            var root = Child(engine, "GameDataInitializer");
            foreach (var scene in new[] { "default", WitchHouse })
            {
                var s = Child(root, scene);
                var sceneData = Child(s, "scene");
                Child(s, "map").AddComponent<MapInformation>().SceneToReferenceMapData = scene;
                if (scene == WitchHouse)
                {
                    var props = sceneData.AddComponent<SceneProperties>();
                    props.DisplayName = "Witch House";
                    props.IsInside = true;
                }
            }
            return root;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        // A settings asset as Unity would load it: the class's defaults, then the values in src/Assets/Settings/{name}.json.
        static ScriptableObject LoadSettings(Type type)
        {
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = type.Name;
            Deserialized(asset);
            string path = Path.Combine(AppContext.BaseDirectory, "Settings", type.Name + ".json");
            if (File.Exists(path))
                JsonConvert.PopulateObject(File.ReadAllText(path), asset, new JsonSerializerSettings { ContractResolver = new AssetFields() });
            return asset;
        }

        // Unity's serialiser: an asset's values are its fields, private ones included.
        sealed class AssetFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                return new List<MemberInfo>(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Writable = true;
                return property;
            }
        }

        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }
    }
}
