/*
 * Boots and runs the game from one object that survives scene loads. Awake sets up tweening, input
 * and cloned settings assets. Start adds the manager components and fills static lookup tables of
 * prefabs, items, effects, billboards, keywords, quests and objectives, then spawns the disabled
 * player. A scene change runs ChangeScene, then LoadScene (loading screen, async load), then
 * OnSceneLoaded, then InitializeScene (player position, quest state, entrance, fade-in), and
 * finally UIEvent_SceneReady sets IsReady. Static transition fields carry the target scene and
 * entrance across that load and are cleared once the fade-in ends.
 */
using MBEvents;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;
using System.Reflection;
using Rewired;
using System;

namespace Wytchwood
{
    /// <summary>
    /// Derives from MonoBehaviourSingleton, so other classes reach it through Engine.Instance or
    /// MonoBehaviourSingleton&lt;Engine&gt;.Instance. Much of its state is static, so lookup tables
    /// and transition values are shared by every copy and persist across scene loads.
    /// </summary>
    public class Engine : MonoBehaviourSingleton<Engine>
    {
        public const string Version = "0.1";

        // Scene References
        public static string TransitionEntranceName;          //The entrance which a player should spawn when changing scenes
        /// <summary>
        /// Written by ChangeScene before LoadScene reads it. When it is null or empty, LoadScene
        /// only gives focus back to the game and loads nothing. The fade-in callback in
        /// InitializeScene resets it to null.
        /// </summary>
        public static string TransitionSceneName;             //The new scene name loaded by SceneManager
        /// <summary>
        /// When true, InitializeScene runs Event_PreDayStarted on arrival, and once the fade ends
        /// it runs Event_DayStarted and re-checks objective items. The same callback resets it to
        /// false.
        /// </summary>
        public static bool TransitionIsDayEnd = false;        //Signals wether or not a player has skiped the day by entering exit sequence
        public static bool IsApplicationQuitting = false;     //Signals wether or not the application will be quit
        /// <summary>
        /// Set true by ChangeScene. Set false in Awake and again in UIEvent_SceneReady when the new
        /// scene reports it is ready.
        /// </summary>
        public static bool IsTransitioningScene = false;      //Signals wether or not the game is loading a new scene
        // Public
        public bool SleepTransitionEnabled = false;                   //If we're going from a sleep anim, make sure to transition back to daylight
        /// <summary>
        /// Assigned in InitializeScene from the active scene. It is also the child name looked up
        /// under GameDataInitializer to find the scene's SceneProperties.
        /// </summary>
        public string CurrentSceneName;                                                                                 //The string sceneName of Unity Scene currently loaded
        /// <summary>
        /// Keeps its old value when GameDataInitializer has no child named after the current scene.
        /// </summary>
        [HideInInspector] public SceneProperties CurrentSceneProperties;                                                //Scene Properties attached to the current scene;
        /// <summary>
        /// Ensures UpdateDelayedEvents calls DisableInput once when events start waiting, and
        /// EnableInput once when the list empties, instead of calling them every frame.
        /// </summary>
        public bool delayedEventsQueued = false;

        // Static Members
        public static bool IsLoaded = false;                                                                            // Determines if the Engine component has loaded

        // Private
        private Transform rwInputRoot;                                                                                  // Transform root for Rewired Input
        private Transform levelRoot;                                                                                    // Transform root for Level instantiation
        private Transform itemsRoot;                                                                                    // Transform root for Item instantiation
        private Transform charactersRoot;                                                                               // Transform root for Character instantation
        private Transform playerStart;                                                                                  // Player spawn point
        /// <summary>
        /// Instantiated in Start as a child of the Engine, so it persists across scene loads
        /// together with the Engine's DontDestroyOnLoad object.
        /// </summary>
        private GameObject SpawnedPlayer;                                                                               // Instantiated Player object

        // Serialized Members
        public GameObject GameDataInitializer;                                                                          // GameDataInitializer Prefab
        public Camera UICamera;                                                                                         // General UI camera
        [SerializeField] private GameObject PlayerPrefab;                                                               // Player Prefab
        [SerializeField] private Camera GameplayCamera;

        public GlobalFog Fog;

        public TransparencySortMode SortMode;                           //Must be set dynamically if Gameplay Camera is off
        public bool HeavyDebugLog = false;
        /// <summary>
        /// Changed only through SetLongFadeIn.
        /// </summary>
        public bool LongFadeInEnabled { get; private set; }
        /// <summary>
        /// Restored by name from save data in InitializeScene. UpdateCurrentObjective can replace
        /// it with the next quest or with null.
        /// </summary>
        public WytchQuest CurrentQuest { get; set; }
        /// <summary>
        /// The first objective in CurrentQuest.ObjectiveSequence that is not completed, as chosen
        /// by UpdateCurrentObjective. It is null when there is no quest or when every objective is
        /// done.
        /// </summary>
        public WytchQuestObjective CurrentObjective { get; private set; }

        /// <summary>
        /// Becomes true near the end of Start, after the lookup tables and the player exist.
        /// </summary>
        public bool IsInitialized { get; private set; } = false;                                      // Signals wether or not the initial state has been loaded
        /// <summary>
        /// False from Awake and from each LoadScene; true after UIEvent_SceneReady. Update does
        /// nothing while it is false. InitializeScene uses it to tell a first load, which needs its
        /// own fade-in, from a later one.
        /// </summary>
        public bool IsReady { get; private set; } = false;                                            // Signals wether or not the scene is initialized and ready
        public bool Paused { get; private set; } = false;                                             // Signals wether or not the scene is paused
        public Transform LevelRoot { get { return levelRoot; } }                                      // Public getter to find the root tranform for Level instantiation
        public Transform ItemsRoot { get { return itemsRoot; } }                                      // Public getter to find the root tranform for Item instantiation
        public Transform CharactersRoot { get { return charactersRoot; } }                            // Public getter to find the root tranform for Character instantiation
        /// <summary>
        /// Set true when InitializeScene starts a fade-in. Set false when the UI reports that the
        /// loading screen fade has completed.
        /// </summary>
        public bool FadingInScene { get; private set; }

        /// <summary>
        /// Each settings type follows the same pattern: a serialized asset field, a private
        /// instance cloned from it in InitializeSettings, and a read-only property. Because the
        /// game reads the clones, runtime changes do not touch the asset itself.
        /// </summary>
        private AnimationSettings AnimationSettingsInstance = null;
        public AnimationSettings AnimationSettings { get { return AnimationSettingsInstance; } }
        [SerializeField] private ScriptableObject AnimationSettingsPrefab = null;

        private CameraSettings CameraSettingsInstance = null;
        public CameraSettings CameraSettings { get { return CameraSettingsInstance; } }
        [SerializeField] private ScriptableObject CameraSettingsPrefab = null;

        public CraftingData CraftingData;

        private CharacterAISettings CharacterAISettingsInstance = null;
        public CharacterAISettings CharacterAISettings { get { return CharacterAISettingsInstance; } }
        [SerializeField] private ScriptableObject CharacterAISettingsPrefab = null;

        private CraftingMenuSettings CraftingMenuSettingsInstance = null;
        public CraftingMenuSettings CraftingMenuSettings { get { return CraftingMenuSettingsInstance; } }
        [SerializeField] private ScriptableObject CraftingMenuSettingsPrefab = null;

        private HighlightProperties HighlightPropertiesInstance = null;
        public HighlightProperties HighlightProperties { get { return HighlightPropertiesInstance; } }
        [SerializeField] private ScriptableObject HighlightPropertiesPrefab = null;

        private InputSettings InputSettingsInstance = null;
        public InputSettings InputSettings { get { return InputSettingsInstance; } }
        [SerializeField] private ScriptableObject InputSettingsPrefab = null;

        private LootSettings LootSettingsInstance = null;
        public LootSettings LootSettings { get { return LootSettingsInstance; } }
        [SerializeField] private ScriptableObject LootSettingsPrefab = null;

        private PlayerSettings PlayerSettingsInstance = null;
        public PlayerSettings PlayerSettings { get { return PlayerSettingsInstance; } }
        [SerializeField] ScriptableObject PlayerSettingsPrefab = null;

        private QuestInfoTrackerSettings QuestInfoTrackerSettingsInstance = null;
        public QuestInfoTrackerSettings QuestInfoTrackerSettings { get { return QuestInfoTrackerSettingsInstance; } }
        [SerializeField] private ScriptableObject QuestInfoTrackerSettingsPrefab = null;

        private SpecialItems SpecialItemsInstance = null;
        public SpecialItems SpecialItems { get { return SpecialItemsInstance; } }
        [SerializeField] private ScriptableObject SpecialItemsPrefab = null;

        private StorybookSettings StorybookSettingsInstance = null;
        public StorybookSettings StorybookSettings { get { return StorybookSettingsInstance; } }
        [SerializeField] private ScriptableObject StorybookSettingsPrefab = null;

        private TimeLightSettings TimeLightSettingsInstance = null;
        public TimeLightSettings TimeLightSettings { get { return TimeLightSettingsInstance; } }
        [SerializeField] private ScriptableObject TimeLightSettingsPrefab = null;

        private UISettings UISettingsInstance = null;
        public UISettings UISettings { get { return UISettingsInstance; } }
        [SerializeField] private ScriptableObject UISettingsPrefab = null;

        private UIColorCollection UIColorCollectionInstance = null;
        public UIColorCollection UIColorCollection { get { return UIColorCollectionInstance; } }
        [SerializeField] private ScriptableObject UIColorCollectionPrefab = null;

        /// <summary>
        /// Unlike the settings, this comes from a GameObject prefab. InitializeQuests instantiates
        /// the prefab and keeps its QuestSpecialEvents component.
        /// </summary>
        private QuestSpecialEvents QuestSpecialEventsInstance = null;
        public QuestSpecialEvents QuestSpecialEvents { get { return QuestSpecialEventsInstance; } }
        [HeaderAttribute("Quests")]
        [SerializeField] private GameObject QuestSpecialEventsPrefab = null;

        public bool EndedGame { get; set; }

        [SerializeField]
        public List<WytchQuest> WytchQuests = new List<WytchQuest>();
        /// <summary>
        /// Parallel to WytchQuests: entry i holds the GUID string of quest i. PopulatePrefabMaps
        /// depends on the two lists keeping the same order and length.
        /// </summary>
        [SerializeField, HideInInspector] private List<string> WytchQuestGuids = new List<string>();
        [SerializeField]
        public List<WytchQuestObjective> WytchQuestObjectives = new List<WytchQuestObjective>();
        /// <summary>
        /// Parallel to WytchQuestObjectives in the serialized order. PopulatePrefabMaps reads the
        /// pair in Start before LoadAllQuests clears and rebuilds WytchQuestObjectives.
        /// </summary>
        [SerializeField, HideInInspector] private List<string> WytchQuestObjectiveGuids = new List<string>();

        [Header("Prefab References")]
        [SerializeField]
        public List<GameObject> SpawnablePrefabs = new List<GameObject>();                                              // Contains all instantiated prefabs, usually items and characters

        /// <summary>
        /// Parallel to SpawnablePrefabs: entry i is the GUID string of prefab i, and it is turned
        /// into a Guid in PopulatePrefabMaps.
        /// </summary>
        [SerializeField, HideInInspector] private List<string> SpawnablePrefabGuids = new List<string>();

        /// <summary>
        /// Keyed by the prefab object name. LoadItems fills it from every SpawnablePrefabs entry
        /// that has an InventoryItem component.
        /// </summary>
        public static Dictionary<string, InventoryItem> Items = new Dictionary<string, InventoryItem>();                // For searching for item resource by general name
        /// <summary>
        /// The key is the Entity display name with spaces removed, so "Red Cap" is stored as
        /// "RedCap". When two items share a key, the first one stays.
        /// </summary>
        public static Dictionary<string, InventoryItem> ItemsDisplayName = new Dictionary<string, InventoryItem>();     // For searching for item resource by display name
        /// <summary>
        /// These static tables are cleared and refilled during Start, so any static reference to
        /// them sees the most recent Engine's data.
        /// </summary>
        public static Dictionary<string, CameraFacingBillboard> Billboards = new Dictionary<string, CameraFacingBillboard>(); // Contains the prefab names for the billboards that face the camera
        public static Dictionary<string, ParticleEffectSettings> ParticleEffects = new Dictionary<string, ParticleEffectSettings>(); // Contains the prefab names for all particle effects
        public static Dictionary<string, KeyWord> Keywords = new Dictionary<string, KeyWord>();
        public static Dictionary<string, WytchQuest> Quests = new Dictionary<string, WytchQuest>();
        public static Dictionary<string, WytchQuestObjective> Objectives = new Dictionary<string, WytchQuestObjective>();
        /// <summary>
        /// Maps a quest GUID to its index in WytchQuests so that FindWytchQuestByGuid can index the
        /// list directly.
        /// </summary>
        private static Dictionary<Guid, int> WytchQuestGUIDToIndexMap = new Dictionary<Guid, int>();
        private static Dictionary<Guid, int> WytchQuestObjectivesGUIDToIndexMap = new Dictionary<Guid, int>();

        private static List<GameObject> StaticSpawnablePrefabs = new List<GameObject>();
        /// <summary>
        /// Maps a prefab GUID to its index in SpawnablePrefabs. Built by PopulatePrefabMaps; read
        /// by FindPrefabByGuid.
        /// </summary>
        private static Dictionary<Guid, int> SpawnablePrefabGUIDToIndexMap = new Dictionary<Guid, int>();

        /// <summary>
        /// Filled in InitializeScene but fired only in UIEvent_SceneReady. Start-of-scene
        /// behaviours therefore run after the loading screen reports the scene ready, not when the
        /// scene loads.
        /// </summary>
        private List<DoEventsOnStart> sceneStartEvents = new List<DoEventsOnStart>();

        /// <summary>
        /// Rebuilt for each scene by LoadObjectiveActivators and fired at once by
        /// FireObjectiveActivators during InitializeScene.
        /// </summary>
        private List<ObjectiveActivator> objectiveActivators = new List<ObjectiveActivator>();

        [Header("Keywords")]
        [SerializeField] List<KeyWord> KeywordObjects = new List<KeyWord>();

        [Header("Billboards")]
        [SerializeField] List<CameraFacingBillboard> CameraFacingBillboardsPrefabs = new List<CameraFacingBillboard>();           // references the billboard prefabs for camera facing

        [Header("Particle Effects")]
        public List<ParticleEffectSettings> ParticleEffectSettingsPrefabs = new List<ParticleEffectSettings>();         // references the particle effect settings prefabs

        [Header("Audio Events")]
        [SerializeField] public List<WytchAudioEvent> AudioEvents = new List<WytchAudioEvent>();                       // references the event for global audio player

        [SerializeField] private bool ActivateConsole = true;

        /// <summary>
        /// Start registers listeners that pause and unpause immediately, with no eased change of
        /// timeScale.
        /// </summary>
        public MBEvent Event_GamePaused { get; } = new MBEvent();
        public MBEvent Event_GameUnpaused { get; } = new MBEvent();

        // Global Player Events
        public MBEvent Event_PlayerDied { get; } = new MBEvent();

        // Global Camera Events 
        public MBEvent<bool> Event_FocusCamera { get; } = new MBEvent<bool>();
        /// <summary>
        /// Event_FocusCamera is run when a scene is entered. Leaving a scene runs either
        /// Event_UnfocusCamera or Event_SlowZoom, depending on SleepTransitionEnabled.
        /// </summary>
        public MBEvent<bool> Event_UnfocusCamera { get; } = new MBEvent<bool>();
        public MBEvent<bool> Event_SlowZoom { get; } = new MBEvent<bool>();

        // Global Container Event
        public MBEvent<ItemContainer> Event_PlayerOpenContainer { get; } = new MBEvent<ItemContainer>();

        // Time Events
        public MBEvent Event_PreDayStarted { get; } = new MBEvent();            // This is prior tot the rise in light and screen fade
        public MBEvent Event_DayStarted { get; } = new MBEvent();        // Wake Up - Turn off screen and enable input
        public MBEvent Event_DayConcluding { get; } = new MBEvent();    // Final hour begins
        public MBEvent Event_MidDayConcluding { get; } = new MBEvent(); // Begining of second to last hour begins
        public MBEvent Event_DayEnded { get; } = new MBEvent();          // Sleep - Activate screen effect and disable input

        // Scene Manager Events
        public MBEvent<string, string, bool> Event_ChangeScenes { get; } = new MBEvent<string, string, bool>();
        /// <summary>
        /// Run at the start of LoadSceneStartEvents, before the scene's DoEventsOnStart objects are
        /// gathered.
        /// </summary>
        public MBEvent Event_InitializingScene { get; } = new MBEvent();

        // Input Controller Events
        public MBEvent Event_UserEngaged { get; } = new MBEvent();

        // Hub Events
        public MBEvent Event_ExitHub { get; } = new MBEvent();

        // Camera Events
        public MBEvent<CameraShakeSize> Event_CameraShake { get; } = new MBEvent<CameraShakeSize>();
        public MBEvent<float> Event_CameraFlash { get; } = new MBEvent<float>();
        public MBEvent<bool> Event_CameraFreeze { get; } = new MBEvent<bool>();

        // Player Events 
        public MBEvent<InventoryItem> Event_ItemPickedUp { get; } = new MBEvent<InventoryItem>();
        public MBEvent<InventoryItem> Event_ItemDropped { get; } = new MBEvent<InventoryItem>();

        // Input Events
        public MBEvent Event_BlockInput { get; } = new MBEvent();
        public MBEvent Event_UnblockInput { get; } = new MBEvent();

        // Text Events
        public MBEvent<string> Event_Narration { get; } = new MBEvent<string>();

        // Game Data Events
        public MBEvent Event_SaveGameReady { get; } = new MBEvent();
        /// <summary>
        /// Run by QuitToMainMenu after the player is deactivated and before the main menu load
        /// begins.
        /// </summary>
        public MBEvent Event_QuitToMainMenu { get; } = new MBEvent();

        /// <summary>
        /// Each entry's DelayTime is compared with Time.time, so it is an absolute game time, not a
        /// duration. UpdateDelayedEvents fires and removes the entries whose time has passed.
        /// </summary>
        public List<WytchEvent> DelayedEvents = new List<WytchEvent>();

        /// <summary>
        /// Copies values by reflection from one object onto another, reading members from the
        /// runtime type of from. The name of each property and field is logged. Writable properties
        /// that GetProperties returns for these flags are copied, and any exception they throw is
        /// ignored. Public fields are then copied without such protection, so to must be of a type
        /// that has those fields.
        /// </summary>
        private static void CopyComponentValuesTo<T>(T from, T to)
        {
            Type type = from.GetType();
            FieldInfo[] fields = type.GetFields();
            var flags = BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo[] oProperties = type.GetProperties(flags);
            foreach (PropertyInfo pi in oProperties)
            {
                Debug.Log(pi.Name);
                if (pi.CanWrite)
                {
                    try
                    {
                        pi.SetValue(to, pi.GetValue(from, null), null);
                    }
                    catch { };//ingore
                }
            }
            foreach (FieldInfo field in fields)
            {
                Debug.Log(field.Name);
                field.SetValue(to, field.GetValue(from));
            }
        }

        /// <summary>
        /// Runs before Start and sets up only self-contained pieces: tweening, persistence, input
        /// and settings clones. Anything that needs other singletons waits for Start.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Initialize DOTween (needs to be done before any other asset call)
            DOTween.Init();
            // DOTween safe mode makes tweens whose targets have been destroyed fail quietly
            // instead of throwing during playback.
            DOTween.useSafeMode = true;
            // Create Persistent Engine GameObject
            DontDestroyOnLoad(gameObject);
            transform.position = Vector3.zero;
            // Initialize Rewired Input
            InitRWInput();
            // Load settings from resources
            InitializeSettings();
            // Runs after InitializeSettings within the same Awake, before Start indexes the
            // quests.
            InitializeQuests();
            // Initialize State Flags
            FadingInScene = true;
            IsTransitioningScene = false;
            IsInitialized = false;
            IsReady = false;
        }



        /// <summary>
        /// This awake function runs at the end of the Awake stack and finalizes the initialization of the scene
        /// </summary>
        private void Start()
        {
            // The order here matters. Preferences must exist before anything reads
            // PreferencesManager.Data; the GUID maps and item tables must exist before the player
            // is spawned; and quests must be loaded and reset before any save data is applied.
            Debug.Log("Start Engine");

            // PreferencesManager.Data is read later in Start for the language, and in
            // LoadSaveGameData for the game slot.
            PreferencesManager.Instance.Init();

            // Prepare prefab references
            PopulatePrefabMaps();
            // Initialize singletons on persistent scene
            gameObject.AddComponent<InteractionManager>();
            // These manager components are added to the persistent Engine object, so they live as
            // long as the Engine does. Unity runs a component's Awake as soon as AddComponent
            // attaches it to an active object.
            gameObject.AddComponent<TimeManager>();
            gameObject.AddComponent<LootManager>();
            gameObject.AddComponent<InventoryManager>();
            // Load global resources
            // Items, Recipes, Spells, ETC
            Debug.Log("Start Load Items/Characters/Particles");
            // Depends on SpawnablePrefabs, because FindAllPrefabsByType searches only that list.
            LoadItems();
            SetupParticleEffects();
            Debug.Log("Start Load Recipes/Spells/Billboards/Keywords");
            SetupBillboards();
            LoadKeywords();
            Debug.Log("Start Load Quests");
            // Resets every quest and objective and rebuilds the objective list. Save data is
            // applied to them afterwards, in OnSaveGameLoaded or in the new-game path.
            LoadAllQuests();
            Debug.Log("Start Instantiate Player");
            // Create the Player Object into the Persistent Scene (disabled until player moves out of MainMenu)
            SpawnedPlayer = Instantiate(PlayerPrefab, transform);
            SpawnedPlayer.SetActive(false);
            Player.Instance.transform.position = Vector3.zero;

            // Setup Development Cheats
            MBConsole.AddCommandMethod(this, "console_PFX");
            MBConsole.AddCommandMethod(this, "console_Animation");
            MBConsole.AddCommandMethod(this, "console_Save");
            MBConsole.AddCommandMethod(this, "console_SetFarCam");
            MBConsole.AddCommandMethod(this, "console_HideHUD");
            MBConsole.AddCommandMethod(this, "console_HidePlayer");
            MBConsole.AddCommandMethod(this, "console_HidePrompts");
            // Fills console completion for the scene command with every scene listed in the build
            // settings.
            MBConsole.AddCommandMethod(this, "console_ChangeScene").AutocompleteDelegate = console_changeSceneAutoComplete;

            // Register Scene change events
            SceneManager.sceneLoaded += OnSceneLoaded;

            // Scenes loaded later reach InitializeScene through OnSceneLoaded. The scene that was
            // already open when the game started needs this path instead. Creating new data, which
            // happens because checkSavedSlot is false, runs Event_SaveGameReady straight away.
            // That calls OnSaveGameLoadedManually, which removes itself and runs InitializeScene.
            if (SceneManager.GetActiveScene().name != "MainMenu" && SceneManager.GetActiveScene().name != "Disclaimer")
            {
                Event_SaveGameReady.AddListener(OnSaveGameLoadedManually);
                LoadSaveGameData(false);
            }

            WytchAudio.Instance.ApplyVolumePrefs();
            IsInitialized = true;
            IsLoaded = true;

            // Setup Global Event Handling
            Event_GamePaused.AddListener(WorldEvent_GamePaused);
            // Both pause listeners call Pause with immediate set, so timeScale jumps to 0 or 1 at
            // once.
            Event_GameUnpaused.AddListener(WorldEvent_GameUnpaused);

            Event_ChangeScenes.AddListener(EngineEvent_ChangeScene);

            // The UI reports scene readiness and the end of the loading-screen fade. These two
            // calls end each transition by setting IsReady and clearing FadingInScene.
            UIGame.Instance.Event_SceneReady.AddListener(UIEvent_SceneReady);
            UIGame.Instance.Event_LoadingScreenFadeComplete.AddListener(UIEvent_LoadingScreenFadeComplete);
            // The "SetLanguage" PlayerPrefs entry wins over the preference data, which serves only
            // as its default. Nothing is applied when the preference language is empty.
            if (!String.IsNullOrEmpty(PreferencesManager.Data.Language))
            {
                WytchLocalize.ApplyLanguage(PlayerPrefs.GetString("SetLanguage", PreferencesManager.Data.Language));
            }
        }

        //easy feedback
        public bool FeedbackFormShown { get; private set; } = false;

        /// <summary>
        /// Finds the form by the "EasyFeedback" tag and replaces all of its open and close
        /// listeners. Callbacks from an earlier call therefore never fire together with the new
        /// ones.
        /// </summary>
        public void ShowFeedbackForm(Action onOpen, Action onClosed)
        {
            FeedbackFormShown = true;

            var feedbackForm = GameObject.FindGameObjectWithTag("EasyFeedback").GetComponent<EasyFeedback.FeedbackForm>();

            feedbackForm.OnFormOpened.RemoveAllListeners();
            feedbackForm.OnFormOpened.AddListener(onOpen.Invoke);

            feedbackForm.OnFormClosed.RemoveAllListeners();
            feedbackForm.OnFormClosed.AddListener(onClosed.Invoke);
            feedbackForm.Show();
        }



        /// <summary>
        /// This function runs every frame and queues up events, as well as runs initialized systems
        /// </summary>
        private void Update()
        {
            // Nothing runs while a scene is loading. Play time uses unscaled time, so it keeps
            // counting while timeScale is 0 during a pause.
            if (!IsReady) { return; }
            SaveManager.Instance.GameData.PlayTime += Time.unscaledDeltaTime;
            // Run delayed events
            UpdateDelayedEvents();
        }

        /// <summary>
        /// An event fires on the first frame when Time.time is past its DelayTime. For example, an
        /// entry with DelayTime 12.5 fires on the first frame at which Time.time exceeds 12.5. Its
        /// DelayTime is reset to 0 before it fires, and the entry is then removed. Time.time is
        /// scaled, so a paused game fires nothing.
        /// </summary>
        private void UpdateDelayedEvents()
        {
            for (int i = 0; i < DelayedEvents.Count; i++)
            {
                if (DelayedEvents[i].DelayTime < Time.time)
                {
                    DelayedEvents[i].DelayTime = 0f;
                    DelayedEvents[i].DoEvent(false, true, 0);
                    DelayedEvents.Remove(DelayedEvents[i]);
                }
            }
            // Player input is blocked only while events are waiting and focus is on gameplay, and
            // it is restored once the list empties. If focus is elsewhere when events arrive,
            // input is not blocked for them.
            if (DelayedEvents.Count > 0 && !delayedEventsQueued
                && UIManager.Instance.Focus == Focus.GAME)
            {
                delayedEventsQueued = true;
                DisableInput();
            }
            else if (DelayedEvents.Count == 0 && delayedEventsQueued)
            {
                delayedEventsQueued = false;
                EnableInput();
            }
        }

        /// <summary>
        /// This function creates a map of prefab references from their attached GUID
        /// </summary>
        private void PopulatePrefabMaps()
        {
            // Prefabs
            SpawnablePrefabGUIDToIndexMap.Clear();
            // Builds the three GUID-to-index maps from the parallel serialized lists. A null entry
            // gets no map key but still advances the index, which keeps positions aligned. For
            // example, prefabs [A, null, B] with GUIDs [g0, g1, g2] give {g0:0, g2:2}. When a GUID
            // repeats, its first index stays. A GUID string that is not well formed makes the Guid
            // constructor throw a FormatException.
            int index = 0;
            foreach (GameObject prefab in SpawnablePrefabs)
            {
                if (prefab != null)
                {
                    Guid guid = new Guid(SpawnablePrefabGuids[index]);
                    if (!SpawnablePrefabGUIDToIndexMap.ContainsKey(guid))
                        SpawnablePrefabGUIDToIndexMap.Add(guid, index);
                }
                index++;
            }
            // Quests
            WytchQuestGUIDToIndexMap.Clear();
            index = 0;
            foreach (WytchQuest quest in WytchQuests)
            {
                if (quest != null)
                {
                    Guid guid = new Guid(WytchQuestGuids[index]);
                    if (!WytchQuestGUIDToIndexMap.ContainsKey(guid))
                        WytchQuestGUIDToIndexMap.Add(guid, index);
                }
                index++;
            }
            // Quest Objectives
            WytchQuestObjectivesGUIDToIndexMap.Clear();
            index = 0;
            foreach (WytchQuestObjective objective in WytchQuestObjectives)
            {
                if (objective != null)
                {
                    Guid guid = new Guid(WytchQuestObjectiveGuids[index]);
                    if (!WytchQuestObjectivesGUIDToIndexMap.ContainsKey(guid))
                        WytchQuestObjectivesGUIDToIndexMap.Add(guid, index);
                }
                index++;
            }
        }

        /// <summary>
        /// Returns null for an unknown GUID. A known GUID returns whatever the list now holds at
        /// the recorded index.
        /// </summary>
        public GameObject FindPrefabByGuid(Guid prefabGuid)
        {
            int index = -1;
            if (SpawnablePrefabGUIDToIndexMap.TryGetValue(prefabGuid, out index))
                return SpawnablePrefabs[index];
            return null;
        }

        public WytchQuest FindWytchQuestByGuid(Guid questGuid)
        {
            int index = -1;
            if (WytchQuestGUIDToIndexMap.TryGetValue(questGuid, out index))
                return WytchQuests[index];
            return null;
        }

        public WytchQuestObjective FindWytchQuestObjectiveByGuid(Guid objectiveGuid)
        {
            int index = -1;
            if (WytchQuestObjectivesGUIDToIndexMap.TryGetValue(objectiveGuid, out index))
                return WytchQuestObjectives[index];
            return null;
        }

        /// <summary>
        /// Provides the reference of a prefab by generic type. (This is occasionally used to find InventoryItems in the Prefab bank)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>Reference to first found prefab of type T</returns>
        public T[] FindAllPrefabsByType<T>()
        {
            // Returns every prefab in SpawnablePrefabs that has a component of type T, one per
            // prefab, in list order. Null slots are skipped, and an empty array comes back when
            // nothing matches.
            var array = new List<T>();
            // Check custom prefab lists
            foreach (GameObject prefab in SpawnablePrefabs)
            {
                if (prefab == null) continue;
                T component = prefab.GetComponent<T>();
                if (component != null)
                {
                    array.Add(component);
                }
            }
            return array.ToArray();
        }

        /// <summary>
        /// Clears both the quest and the objective without touching quest state or the HUD.
        /// </summary>
        public void ClearCurrentQuest()
        {
            CurrentQuest = null;
            CurrentObjective = null;
        }

        /// <summary>
        /// CurrentObjective becomes the first incomplete entry of the quest's ObjectiveSequence,
        /// and its OnStart is run on every call that finds one. When every entry is complete, the
        /// quest is marked complete and the next quest is chosen. The HUD is then refreshed, even
        /// when the objective is null.
        /// </summary>
        public void UpdateCurrentObjective(bool newQuest = false)
        {
            //gets current objective from either current quest or from the objective sequence of the current quest
            CurrentObjective = null;
            if (CurrentQuest == null)
                return;
            foreach (WytchQuestObjective objective in CurrentQuest.ObjectiveSequence)
            {
                if (!objective.GameSet_Completed)
                {
                    CurrentObjective = objective;
                    break;
                }
            }

            if (CurrentObjective == null)
            {
                //no avaialbe objectives? quest complete, check for next available quest
                CurrentQuest.SetCompleted();
                // The only follow-up quest is the one keyed "QuestGoat". It becomes current when
                // it is not yet complete but the first objective in its sequence is. The lookup
                // requires that key to exist in Quests, because the dictionary indexer throws when
                // it is missing.
                if (Quests["QuestGoat"].GameSet_Completed == false && Quests["QuestGoat"].ObjectiveSequence[0].GameSet_Completed == true)
                    CurrentQuest = Quests["QuestGoat"];
                else
                    CurrentQuest = null;
            }
            else
            {
                CurrentObjective.OnStart.Run();
            }

            UIGame.Instance.questInfoUpdate.InitializeHUD(CurrentObjective);

            // The objective panel is updated only on ordinary updates and only while no new-quest
            // animation is playing.
            if (!newQuest && !UIGame.Instance.IsPlayingNewQuestAnimation)
                UIGame.Instance.UpdateObjectiveUI(newQuest);
        }

        // Global Event Checks
        public void CheckOpenObjectiveItems()
        {
            // Re-evaluates the item and recipe conditions of every open objective: one whose quest
            // has been added, whose quest is not complete and which is not complete itself. Each
            // satisfied condition marks the objective complete. Afterwards the tracked objective
            // HUD is refreshed.
            foreach (var objective in Objectives.Values)
            {
                if (objective.FromQuest.GameSet_Added && !objective.FromQuest.GameSet_Completed && !objective.GameSet_Completed)
                {
                    // Every listed recipe name must appear in the player's discovered recipes. A
                    // null recipe throws, naming the objective.
                    if (objective.CompleteOnLearningRecipes.Count > 0)
                    {
                        bool hasAllItems = true;
                        foreach (Recipe recipe in objective.CompleteOnLearningRecipes)
                        {
                            if (recipe == null)
                            {
                                throw new Exception("An objective CompleteOnLearningRecipes recipe is null: " + objective.name);
                            }
                            if (!PlayerCharacter.Instance.DiscoveredRecipes.Contains(recipe.name))
                                hasAllItems = false;
                        }
                        if (hasAllItems)
                            objective.SetComplete(false);
                    }
                    // ON ANY ITEMS OBTAINED
                    if (objective.CompleteOnAnyItemObtained.Count > 0)
                    {
                        // One listed item found in the quest-item, hidden or main inventory is
                        // enough. The loop stops at the first match, and a null entry throws.
                        foreach (var item in objective.CompleteOnAnyItemObtained)
                        {
                            if (item == null)
                            {
                                throw new Exception("An objective CompleteOnAnyItemObtained Item is null: " + objective.name);
                            }
                            if (item != null && InventoryManager.Instance.Contains(item.name, false,
                                PlayerCharacter.Instance.QuestItemInventory, PlayerCharacter.Instance.HiddenPlayerInventory, PlayerCharacter.Instance.Inventory))
                            {
                                objective.SetComplete(false);
                                break;
                            }
                        }
                    }

                    // ON ALL ITEMS OBTAINED
                    if (objective.CompleteOnAllItemsObtained.Count > 0)
                    {
                        // A repeated entry means a quantity. For [Herb, Herb, Stone], Herb needs 2
                        // and Stone needs 1. Counts are checked against playerInventories, and the
                        // first shortfall stops the check.
                        bool hasAllItems = true;
                        foreach (var item in objective.CompleteOnAllItemsObtained)
                        {
                            int countRequired = 0;
                            foreach (var subitem in objective.CompleteOnAllItemsObtained)
                            {
                                if (item == subitem)
                                    countRequired++;
                            }
                            if (!InventoryManager.Instance.Contains(item.name, countRequired, false, PlayerCharacter.Instance.playerInventories))
                            {
                                hasAllItems = false;
                                break;
                            }
                        }
                        if (hasAllItems)
                            objective.SetComplete(false);
                    }
                    if (objective.progression.quantity > 0 && InventoryManager.Instance.Contains(objective.progression.item.name, false,
                                    PlayerCharacter.Instance.PlayerToolInventory, PlayerCharacter.Instance.HiddenPlayerInventory, PlayerCharacter.Instance.Inventory))
                    {
                        int has = InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.PlayerToolInventory, objective.progression.item.name, false) +
                            InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.HiddenPlayerInventory, objective.progression.item.name, false) +
                            InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.Inventory, objective.progression.item.name, false);
                        int required = objective.progression.quantity;
                    }
                }
            }
            // Refreshes the tracker after any completions made above.
            if (MonoBehaviourSingleton<Engine>.Instance.CurrentObjective)
            {
                UIGame.Instance.questInfoUpdate.InitializeCurrentTrackedObjective(MonoBehaviourSingleton<Engine>.Instance.CurrentObjective);
            }
        }

        public void CheckObjectiveItemUse(InventoryItem Item)
        {
            foreach (var objective in Objectives.Values)
            {
                // Completes an objective only when its quest is open, the objective is not done,
                // and the used item appears in its CompleteOnAnyItemUsed list.
                if (objective.FromQuest.GameSet_Added && !objective.FromQuest.GameSet_Completed && !objective.GameSet_Completed
                    && objective.CompleteOnAnyItemUsed.Contains(Item))
                {
                    // Has a location restriction
                    string itemZone = objective.RestrictedItemUseLocation;
                    // An empty restriction means the item may be used anywhere. Otherwise the
                    // player must be inside the named area.
                    if (string.IsNullOrEmpty(itemZone) || MonoBehaviourSingleton<AreaManager>.Instance.IsInArea(itemZone, Player.Instance.gameObject))
                    {
                        objective.SetComplete(false);
                    }
                }
            }
        }

        #region Setup Methods for Awake()
        /// <summary>
        /// This instantiates a Rewired Input Manager object with the proper tags and labels through Resources.Load
        /// </summary>
        private void InitRWInput()
        {
            // Instantiate the Input Manager prefab if there is no InputManager in the scene
            if (FindObjectOfType<InputManager>() == null)
            {
                // The Rewired input manager is loaded from Resources only when the scene does not
                // already contain one.
                rwInputRoot = Instantiate(Resources.Load("Rewired Input Manager") as GameObject).transform;
                rwInputRoot.name = rwInputRoot.name.StripParentheses();
            }
            // Both handlers re-apply the current UI layer's controller maps whenever a controller
            // is plugged in or removed.
            ReInput.ControllerConnectedEvent += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        }

        private void OnControllerConnected(ControllerStatusChangedEventArgs obj)
        {
            if (UIManager.Instance.CurrentLayer != null) { UIManager.Instance.CurrentLayer.SetControllerMaps(); }
        }

        private void OnControllerDisconnected(ControllerStatusChangedEventArgs obj)
        {
            if (UIManager.Instance.CurrentLayer != null) { UIManager.Instance.CurrentLayer.SetControllerMaps(); }
        }

        /// <summary>
        /// Retrieves all the settings from the resources folder and instantiates them into the scene for use throughout the project
        /// </summary>
        private void InitializeSettings()
        {
            // Each cast requires the assigned asset to be of the matching type, otherwise an
            // InvalidCastException is thrown. Instantiate makes an independent runtime copy of
            // each asset.
            AnimationSettingsInstance = (AnimationSettings)Instantiate(AnimationSettingsPrefab);
            CameraSettingsInstance = (CameraSettings)Instantiate(CameraSettingsPrefab);
            CharacterAISettingsInstance = (CharacterAISettings)Instantiate(CharacterAISettingsPrefab);
            CraftingMenuSettingsInstance = (CraftingMenuSettings)Instantiate(CraftingMenuSettingsPrefab);
            HighlightPropertiesInstance = (HighlightProperties)Instantiate(HighlightPropertiesPrefab);
            InputSettingsInstance = (InputSettings)Instantiate(InputSettingsPrefab);
            LootSettingsInstance = (LootSettings)Instantiate(LootSettingsPrefab);
            PlayerSettingsInstance = (PlayerSettings)Instantiate(PlayerSettingsPrefab);
            QuestInfoTrackerSettingsInstance = (QuestInfoTrackerSettings)Instantiate(QuestInfoTrackerSettingsPrefab);
            SpecialItemsInstance = (SpecialItems)Instantiate(SpecialItemsPrefab);
            StorybookSettingsInstance = (StorybookSettings)Instantiate(StorybookSettingsPrefab);
            TimeLightSettingsInstance = (TimeLightSettings)Instantiate(TimeLightSettingsPrefab);
            UISettingsInstance = (UISettings)Instantiate(UISettingsPrefab);
            UIColorCollectionInstance = (UIColorCollection)Instantiate(UIColorCollectionPrefab);
        }

        private void InitializeQuests()
        {
            // The QuestSpecialEvents prefab must carry a QuestSpecialEvents component, or the
            // field stays null.
            QuestSpecialEventsInstance = Instantiate(QuestSpecialEventsPrefab).GetComponent<QuestSpecialEvents>();
        }
        #endregion

        #region Setup Methods for Start()

        /// <summary>
        /// Preloads all items from resource folders and indexes them into a dictionary statically on StartEngine for searching by name
        /// </summary>
        private void LoadItems()
        {
            // Both tables are rebuilt from scratch, so a second call does not leave stale entries.
            Items.Clear();
            ItemsDisplayName.Clear();
            foreach (var itemRef in FindAllPrefabsByType<InventoryItem>())
            {
                // When two items share a prefab name, the first is kept and the second is logged
                // as an error. Display-name clashes are dropped without a log.
                if (!Items.ContainsKey(itemRef.name))
                {
                    Items.Add(itemRef.name, itemRef);
                    Entity entity = itemRef.GetComponent<Entity>();
                    if (entity != null)
                    {
                        var displayName = entity.DisplayName.Replace(" ", "");
                        if (!ItemsDisplayName.ContainsKey(displayName))
                            ItemsDisplayName.Add(displayName, itemRef);
                    }
                }
                else
                    Debug.LogError("Duplicate InventoryItem detected in project: " + itemRef.name + "!!");
            }
        }

        void duplicateError(UnityEngine.Object New, UnityEngine.Object Original)
        {
            // Unity's == compares object identity here. The same object means one asset appears
            // twice in a list; different objects mean two assets share a name.
            if (New == Original)
                Debug.LogError("Duplicate " + New.GetType() + ", ALREADY LOADED:" + New.name);
            else
                Debug.LogError("Duplicate " + New.GetType() + " in project: " + New.name);
        }

        /// <summary>
        /// Objectives are keyed by asset name. A new one is reset, registered, appended to
        /// WytchQuestObjectives, and then loaded with its quest and parent. A name already present
        /// is only reported.
        /// </summary>
        void tryAddingObjective(WytchQuestObjective Obj, WytchQuest Quest, WytchQuestObjective Parent)
        {
            if (!Objectives.ContainsKey(Obj.name))
            {
                Obj.ResetGameState();
                Objectives.Add(Obj.name, Obj);
                WytchQuestObjectives.Add(Obj);
                Obj.Load(Quest, Parent);
            }
            else
            {
                duplicateError(Obj, Objectives[Obj.name]);
            }
        }

        /// <summary>
        /// Loads the references of every quest and objective into the game, and checks if they are completed or added based on game data
        /// </summary>
        public void LoadAllQuests()
        {
            // Quests and objectives are rebuilt in WytchQuests order. A duplicate quest name stops
            // the whole load at that point, so later quests stay unregistered.
            Quests.Clear();
            Objectives.Clear();
            WytchQuestObjectives.Clear();

            foreach (var quest in WytchQuests)
            {
                if (!Quests.ContainsKey(quest.name))
                {
                    Quests.Add(quest.name, quest);
                    quest.ResetGameState();
                }
                else
                {
                    duplicateError(quest, Quests[quest.name]);
                    return;
                }
                WytchQuestObjective prevObjective = null;
                // Links the sequence into a chain and skips null slots. For [A, null, B], the null
                // is logged and the result is A.NextObj = B and B.PrevObj = A.
                foreach (WytchQuestObjective objective in quest.ObjectiveSequence)
                {
                    if (objective == null) { Debug.LogError(quest.name + " has a null objective"); continue; }
                    tryAddingObjective(objective, quest, null);
                    // The link is set even when tryAddingObjective reported the objective as a
                    // duplicate.
                    objective.PrevObj = prevObjective;

                    if (prevObjective != null)
                    {
                        prevObjective.NextObj = objective;
                    }
                    prevObjective = objective;
                    foreach (WytchQuestObjective childObjective in objective.SubObjectives)
                    {
                        tryAddingObjective(childObjective, quest, objective);
                    }
                }
                // OtherObjectives and all sub-objectives are registered but not chained.
                // Sub-objectives receive their owning objective as the parent.
                foreach (WytchQuestObjective objective in quest.OtherObjectives)
                {
                    tryAddingObjective(objective, quest, null);
                    foreach (WytchQuestObjective childObjective in objective.SubObjectives)
                    {
                        tryAddingObjective(childObjective, quest, objective);
                    }
                }
            }
        }

        #endregion


        #region Event Handlers

        private void OnSaveGameLoadedManually()
        {
            // A one-shot listener: it removes itself so that later save-ready events do not
            // re-initialise the scene.
            Event_SaveGameReady.RemoveListener(OnSaveGameLoadedManually);
            InitializeScene();
        }

        /// <summary>
        /// Applies loaded save data to objects that already exist. Time is restored first, then the
        /// player, then the quests that were added, the objectives that were completed and the
        /// objective counters. Names the save holds but the game does not know are logged and
        /// skipped. Event_SaveGameReady is run even when result is false.
        /// </summary>
        public void OnSaveGameLoaded(bool result, string filePath)
        {
            if (!result)
                Debug.LogError("Save Data was not loaded proplerly!");

            Debug.Log("Loaded Saved Game: " + SaveManager.Instance.GameData.ToPlayTimeString());
            Debug.Log("Current Quest: " + SaveManager.Instance.GameData.PlayerData.CurrentQuest);

            // When Loading a new GameData, update the scene component data
            SaveManager.Instance.GameData.TimeData.InitObjectFromData(TimeManager.Instance.gameObject);            // Set TimeManager first
            SaveManager.Instance.GameData.PlayerData.InitObjectFromData(Player.Instance.gameObject);

            foreach (var questName in SaveManager.Instance.GameData.PlayerData.AddedQuests)
            {
                if (!Quests.ContainsKey(questName))
                {
                    Debug.LogError("Cant find saved Quest: " + questName);
                    continue;
                }
                Quests[questName].SetAdded(true);
            }

            foreach (var objName in SaveManager.Instance.GameData.PlayerData.ObjectivesComplete)
            {
                if (!Objectives.ContainsKey(objName))
                {
                    Debug.LogError("Cant find saved objective: " + objName);
                    continue;
                }
                // SetComplete and SetAdded are given true here, while gameplay paths call
                // SetComplete(false). The flag separates restoring from a save from completing
                // during play.
                Objectives[objName].SetComplete(true);
            }
            foreach (var objCounter in SaveManager.Instance.GameData.PlayerData.ObjectiveCounter)
            {
                if (!Objectives.ContainsKey(objCounter.Name))
                {
                    Debug.LogError("Cant find objective counter: " + objCounter.Name);
                    continue;
                }
                Objectives[objCounter.Name].SetCounter(objCounter.Count);
            }

            Event_SaveGameReady.Run();
        }

        private void OnSceneLoaded(UnityEngine.SceneManagement.Scene newScene, LoadSceneMode mode)
        {
            // The menu and disclaimer scenes skip scene initialisation and only make the menu's
            // exit button interactable again.
            if (SceneManager.GetActiveScene().name == "MainMenu" || SceneManager.GetActiveScene().name == "Disclaimer")
            {
                UIManager.Instance.MenuLayer.exitButton.isInteractable = true; return;                                              // ignore main menu
            }
            // Initialize scene content
            InitializeScene();
            // Clears any target entity left over from the previous scene.
            Player.Instance.Event_TargetEntityChanged.Run(null);
        }
        #endregion

        public void SetLongFadeIn(bool longFade)
        {
            LongFadeInEnabled = longFade;
        }

        // Engine does not control save or loading
        public void LoadSaveGameData(bool checkSavedSlot = true)
        {
            // With checkSavedSlot true and data present for the preferred slot, the save is loaded
            // from that slot. In every other case a new game is created there. Only the new-game
            // path runs Event_SaveGameReady here.
            Debug.Log("LoadSaveGameData() called. SaveManager's dataString = " + SaveManager.Instance.dataString);
            // Load GameData
            if (checkSavedSlot && SaveManager.Instance.GameDataExists(PreferencesManager.Data.GameSlot))
            {
                SaveManager.Instance.LoadGameData(PreferencesManager.Data.GameSlot);
                Debug.Log("Loading GameData from slot " + PreferencesManager.Data.GameSlot);
            }
            // Create new GameData
            else
            {
                SaveManager.Instance.CreateNewGameData(PreferencesManager.Data.GameSlot, GameDataInitializer);
                Debug.Log("Created new GameData for slot " + PreferencesManager.Data.GameSlot);
                // Handle player-sensitive events
                SaveManager.Instance.GameData.PlayerData.InitObjectFromData(Player.Instance.gameObject);
                // A new game needs its starting inventory after the player object has taken its
                // data.
                PlayerCharacter.Instance.InitializeNewGameInventory();
                Event_SaveGameReady.Run();
            }

            // Next SaveManager calls InitializeScene
        }


        private void InitializeScene()
        {
            // Sets the player's position, builds the scene's saved objects, brings quest state up
            // to date, and then places the player at the transition entrance with a fade-in.
            string activeSceneName = SceneManager.GetActiveScene().name;
            Vector3 newTransform = Vector3.zero;
            GameObject start = GameObject.Find("_PlayerStart");
            // Position precedence: a saved non-zero position, except in "witchhouse_house"; then
            // the "_PlayerStart" marker flattened to y = 0; otherwise none. Vector3.zero means no
            // position, so a save made exactly at the origin is treated as having no position.
            if (SaveManager.Instance.GameData.PlayerData.PlayerPosition != Vector3.zero && activeSceneName != "witchhouse_house")
            {
                newTransform = SaveManager.Instance.GameData.PlayerData.PlayerPosition;
            }
            else if (start != null)
            {
                newTransform = start.transform.position;
                newTransform.y = 0;
            }
            // The start marker is destroyed on every load, whether or not it was used.
            if (start != null)
                Destroy(start.gameObject);
            //if cabin or no locations, spawn at start point, else spawn at saved location
            if (newTransform != Vector3.zero)
            {
                // Only a known position activates the player. Warping the NavMeshAgent keeps the
                // agent and the transform in step.
                Player.Instance.gameObject.SetActive(true);
                Player.Instance.Character.NavMeshAgent.Warp(newTransform);
                MonoBehaviourSingleton<WytchCamera>.Instance.SetFocusToPlayer();
            }

            // Instantiate scene objects
            SaveManager.Instance.SetupCurrentScene();

            // Re-runs completion events for objectives already done, so that scene objects loaded
            // just above can react to them.
            foreach (var objective in Objectives.Values)
            {
                if (objective.GameSet_Completed)
                    objective.Event_OnComplete.Run();
            }
            // A quest whose whole ObjectiveSequence is complete is marked complete. A quest with
            // an empty sequence also counts as complete.
            foreach (var quest in WytchQuests)
            {
                if (!quest.GameSet_Completed)
                {
                    bool completed = true;
                    foreach (var objective in quest.ObjectiveSequence)
                    {
                        if (!objective.GameSet_Completed)
                        {
                            completed = false;
                            break;
                        }
                    }
                    if (completed) quest.SetCompleted();
                }
            }

            // A saved quest name the game does not know is only warned about, and CurrentQuest
            // keeps its previous value.
            if (!string.IsNullOrEmpty(SaveManager.Instance.GameData.PlayerData.CurrentQuest))
            {
                if (Quests.ContainsKey(SaveManager.Instance.GameData.PlayerData.CurrentQuest))
                    CurrentQuest = Quests[SaveManager.Instance.GameData.PlayerData.CurrentQuest];
                else
                {
                    Debug.LogWarning("Cant find current quest: " + SaveManager.Instance.GameData.PlayerData.CurrentQuest);
                }
            }
            // Only gathers the scene's DoEventsOnStart objects; they fire later in
            // UIEvent_SceneReady.
            LoadSceneStartEvents();

            LoadObjectiveActivators();
            FireObjectiveActivators();

            // Runs after the saved current quest is restored, so OnStart fires for that quest's
            // first open objective.
            UpdateCurrentObjective(false);

            // Spawn player
            CurrentSceneName = activeSceneName;
            // A set entrance name means the scene was reached through ChangeScene.
            if (!string.IsNullOrEmpty(TransitionEntranceName))
            {
                TransitionEntrance[] entrances = FindObjectsOfType<TransitionEntrance>();
                TransitionEntrance entrance = null;
                foreach (TransitionEntrance trans in entrances)
                    if (trans.EntranceName == TransitionEntranceName) { entrance = trans; break; }
                // If the name matches no entrance, the last entrance named "witchhouse" is used,
                // and failing that the first one found. The scene must contain at least one
                // TransitionEntrance, or indexing entrances[0] throws.
                if (entrance == null)
                {
                    for (int i = 0; i < entrances.Length; i++)
                        if (entrances[i].EntranceName == "witchhouse")
                            entrance = entrances[i];
                    if (entrance == null)
                        entrance = entrances[0];
                }
                var transSound = entrance.GetComponent<TransitionSound>();
                if (transSound != null)
                {
                    transSound.PlayTransitionSound();
                }

                // Spawn player at transition entrance
                Player.Instance.transform.position = entrance.transform.position;
                // Both the transform and the agent are moved, so the agent does not pull the
                // player back to its old position.
                Player.Instance.Character.NavMeshAgent.Warp(entrance.transform.position);
                MonoBehaviourSingleton<Engine>.Instance.Event_FocusCamera.Run(true);
                if (TransitionIsDayEnd)
                    Event_PreDayStarted.Run();
                FadingInScene = true;
                UIGame.Instance.Event_FadeIn.Run();
                // Runs after the UI's screen fade time. It starts the day if this transition ended
                // the day, then clears all three transition statics so that the next load begins
                // without them.
                DOVirtual.DelayedCall(UISettings.ScreenFadeTime, delegate //reset transition variables after scenes are fully loaded
                {
                    if (TransitionIsDayEnd)
                    {
                        MonoBehaviourSingleton<Engine>.Instance.Event_DayStarted.Run();
                        CheckOpenObjectiveItems();
                    }
                    TransitionSceneName = null;
                    TransitionEntranceName = null;
                    TransitionIsDayEnd = false;
                });
            }
            else if (!IsReady)                                                                                         //This case occurs when we load into a scene after quitting in another scene
            {
                // A load without an entrance before the scene is ready runs its own day start,
                // camera focus and fade-in. Once IsReady is true, such a load gets none of these.
                Event_PreDayStarted.Run();
                Event_FocusCamera.Run(true);
                FadingInScene = true;
                UIGame.Instance.Event_FadeIn.Run();
            }
            // The scene's metadata lives under GameDataInitializer, in a child named after the
            // scene. Menu scenes are allowed to have no entry.
            Transform gameDataInitializer = GameDataInitializer.transform.Find(CurrentSceneName);
            if (gameDataInitializer != null)
            {
                CurrentSceneProperties = gameDataInitializer.GetComponentInChildren<SceneProperties>();
                if (CurrentSceneProperties == null) { Debug.LogError("Missing Scene Properties for the current scene"); return; }
            }
            else
            {
                if (CurrentSceneName != "MainMenu" && CurrentSceneName != "Disclaimer")
                {
                    Debug.LogError("Missing Scene info in the GameDataInitializer");
                }
            }
        }


        /// <summary>
        /// This function loads the attached particle effects onto the entities they are attached to
        /// </summary>
        /// <returns></returns>
        private void SetupParticleEffects()
        {
            // Offset settings are replaced by the result of their Initialize call, and a null
            // result is skipped. Dictionary.Add throws an ArgumentException on a repeated name,
            // here and in the billboard and keyword tables.
            ParticleEffects.Clear();

            foreach (ParticleEffectSettings settings in ParticleEffectSettingsPrefabs)
            {
                ParticleEffectSettings newSettings = settings;
                if (settings is ParticleEffectSettingsOffset)
                {
                    newSettings = (settings as ParticleEffectSettingsOffset).Initialize();
                }
                if (newSettings != null)
                {
                    ParticleEffects.Add(newSettings.name, newSettings);
                }
            }
        }

        /// <summary>
        /// This function loads the attached billboards onto the entities they are attached to
        /// </summary>
        private void SetupBillboards()
        {
            // Keyed by asset name. Two billboards with the same name make Add throw, which stops
            // the rest of Start.
            Billboards.Clear();
            foreach (CameraFacingBillboard settings in CameraFacingBillboardsPrefabs)
            {
                Billboards.Add(settings.name, settings);
            }
        }

        public void LoadKeywords()
        {
            // Rebuilt from KeywordObjects and keyed by asset name, so two keywords with the same
            // name throw.
            Keywords.Clear();
            foreach (KeyWord kw in KeywordObjects)
            {
                Keywords.Add(kw.name, kw);
            }
        }

        /// <summary>
        /// This function allows the developer to Pause the game 
        /// </summary>
        /// <param name="immediate"></param>
        public void Pause(bool pause, bool immediate = false)
        {
            // Paused changes at once, even while the eased change of timeScale is still running.
            Paused = pause;
            float timeScale = Paused ? 0 : 1;
            // The eased path tweens timeScale toward 0 or 1 over UISettings.PauseTime.
            // SetUpdate(true) runs the tween on unscaled time, so it keeps advancing as timeScale
            // falls toward 0.
            if (immediate)
                Time.timeScale = timeScale;
            else
                DOTween.To(() => Time.timeScale, x => Time.timeScale = x, timeScale, UISettings.PauseTime)
                    .SetEase(UISettings.PauseCurve)
                    .SetUpdate(true); //runes on unscaled time
        }

        public void SetTransparencySortMode()
        {
            // Applies to Camera.main, the camera tagged MainCamera, whichever camera that is at
            // the time.
            Camera.main.transparencySortMode = SortMode;
        }

        private void ChangeScene(string sceneName, string transitionEntrance, bool autosave)
        {
            Debug.Log("Changing scene to: " + sceneName);
            // The statics must be set before LoadScene, which reads TransitionSceneName, and
            // before InitializeScene, which reads the entrance after the load.
            IsTransitioningScene = true;
            TransitionSceneName = sceneName;                // save scene name to a variable
            TransitionEntranceName = transitionEntrance;    // save entrance location to a variable                  
            if (SleepTransitionEnabled)
            {
                Event_SlowZoom.Run(true);
            }
            else
            {
                Event_UnfocusCamera.Run(true);
            }
            // The save happens before the load starts, so it records the state of the scene being
            // left.
            if (autosave)
                SaveManager.Instance.SaveGameData();
            LoadScene();

        }

        private void LoadScene()
        {
            // An empty target means there is nothing to load: focus goes back to the game and the
            // camera refocuses.
            if (string.IsNullOrEmpty(TransitionSceneName))
            {
                UIManager.Instance.SetFocus(Focus.GAME);
                Event_FocusCamera.Run(true);
                return;
            }
            // Update stops at once, and UIEvent_SceneReady sets the flag back once the new scene
            // reports ready.
            IsReady = false;
            UIManager.Instance.LoadingScreen.gameObject.SetActive(true);
            if (SleepTransitionEnabled)
            {
                // The actual load starts inside the fade callback, so the screen is covered before
                // the scene swaps. The player is reset to idle and hidden until InitializeScene
                // places it.
                UIManager.Instance.LoadingScreen.FadeInLoadingScreenSleepTransition(delegate
                {
                    SceneManager.LoadSceneAsync(TransitionSceneName);
                    Player.Instance.Character.AnimationController.SetRoot("idle");
                    Player.Instance.gameObject.SetActive(false);
                });
                // Cleared when the fade starts, not in its callback, so the next transition uses
                // the normal fade unless the flag is set again.
                SleepTransitionEnabled = false;
            }
            else
            {
                UIManager.Instance.LoadingScreen.FadeInLoadingScreen(delegate
                {
                    SceneManager.LoadSceneAsync(TransitionSceneName);
                    Player.Instance.Character.AnimationController.SetRoot("idle");
                    Player.Instance.gameObject.SetActive(false);
                });
            }
        }

        public MapInformation GetMapInformation(string sceneName)
        {
            // Returns null when the scene has no child under GameDataInitializer or that child has
            // no MapInformation.
            Transform gameDataInitializer = GameDataInitializer.transform.Find(sceneName);
            if (gameDataInitializer == null) { return null; }
            MapInformation mapInformation = gameDataInitializer.GetComponentInChildren<MapInformation>();
            if (mapInformation == null) { return null; }
            return mapInformation;
        }

        public void SetControllerMap(params ControllerMap[] maps)
        {
            // Disables all of the player's maps first, then enables each requested map using the
            // string form of the value. Calling it with no maps leaves every map disabled.
            Player.Instance.PlayerInput.rwPlayer.controllers.maps.SetAllMapsEnabled(false);
            foreach (var map in maps)
            {
                Player.Instance.PlayerInput.rwPlayer.controllers.maps.SetMapsEnabled(true, map.ToString());
            }
        }

        public void EnableInput()
        {
            Player.Instance.PlayerInput.enabled = true;
        }

        public void DisableInput()
        {
            // Also cancels current movement, so the character does not keep walking on the last
            // input after control is removed.
            Player.Instance.PlayerInput.enabled = false;
            PlayerCharacter.Instance.CancelMovement();
        }

        #region Event Handlers
        /// <summary>
        /// Calls Pause(true) sends time scale to zero
        /// </summary>
        private void WorldEvent_GamePaused()
        {
            Pause(true, true);
        }

        /// <summary>
        /// Calls Pause(false) sends time scale to one
        /// </summary>
        private void WorldEvent_GameUnpaused()
        {
            Pause(false, true);
        }

        private void EngineEvent_ChangeScene(string sceneName, string entranceName, bool autosave)
        {
            // Event_ChangeScenes listeners pass the target scene, the entrance name and the
            // autosave flag through unchanged.
            ChangeScene(sceneName, entranceName, autosave);
        }

        public void QuitToMainMenu()
        {
            // The player is hidden before the load. OnSceneLoaded treats "MainMenu" as a menu
            // scene and does not initialise it.
            Player.Instance.gameObject.SetActive(false);
            Event_QuitToMainMenu.Run();
            SceneManager.LoadSceneAsync("MainMenu");
        }

        public void ResetQuestsAndObjectives()
        {
            // Resets every quest and every objective currently in WytchQuestObjectives, but not
            // the CurrentQuest and CurrentObjective fields.
            foreach (WytchQuest quest in WytchQuests)
            {
                quest.ResetGameState();
            }
            foreach (WytchQuestObjective objective in WytchQuestObjectives)
            {
                objective.ResetGameState();
            }
        }

        private void UIEvent_SceneReady()
        {
            // Completes a transition: the engine is ready, the player is shown, the UI takes
            // gameplay focus, and the scene-start events gathered in InitializeScene fire now.
            Debug.Log("Engine is ready");
            IsReady = true;
            IsTransitioningScene = false;
            Player.Instance.Event_SafeTogglePlayerVisibilityOn.Run();
            UIManager.Instance.SetUIVisibility(true);
            UIManager.Instance.SetFocus(Focus.GAME);
            FireSceneStartEvents();
        }

        /// <summary>
        /// This loop finds the objectives that have been assigned to activators, and only activates them
        /// </summary>
        private void LoadObjectiveActivators()
        {
            // FindObjectsOfType returns only active objects. An activator is kept only when its
            // Objective appears in some quest's QuestCompletionSequence.
            objectiveActivators.Clear();
            objectiveActivators = new List<ObjectiveActivator>(FindObjectsOfType<ObjectiveActivator>());
            List<ObjectiveActivator> filtered = new List<ObjectiveActivator>();
            foreach (WytchQuest quest in WytchQuests)
            {
                foreach (WytchQuestObjective obj in quest.QuestCompletionSequence)
                {
                    foreach (ObjectiveActivator objAct in objectiveActivators)
                    {
                        if (obj == objAct.Objective)
                        {
                            filtered.Add(objAct);
                        }
                    }
                }
            }

            objectiveActivators = filtered;
        }

        private void FireObjectiveActivators()
        {
            foreach (ObjectiveActivator obj in objectiveActivators)
            {
                obj.OnSceneStart();
            }
        }

        /// <summary>
        /// This Loop finds all objects with scene start events and adds them to a queue
        /// </summary>
        private void LoadSceneStartEvents()
        {
            // The event is run before the search, so its listeners act before the scene's
            // DoEventsOnStart objects are gathered.
            Event_InitializingScene.Run();
            sceneStartEvents.Clear();
            sceneStartEvents = new List<DoEventsOnStart>(FindObjectsOfType<DoEventsOnStart>());
        }

        private void FireSceneStartEvents()
        {
            foreach (DoEventsOnStart obj in sceneStartEvents)
            {
                obj.OnSceneStart();
            }
        }

        private void UIEvent_LoadingScreenFadeComplete()
        {
            Debug.Log("Fade Complete");
            // Marks the end of the fade-in that InitializeScene started.
            FadingInScene = false;
        }
        #endregion


        #region Tooling
        private void console_Save()
        {
            SaveManager.Instance.SaveGameData();
        }

        /// <summary>
        /// Console command: plays the named particle effect on the player's character.
        /// </summary>
        void console_PFX(string effectName)
        {
            MBConsole.AddToConsole("Playing effect: " + effectName + " at player location");
            ParticleEffectManager.Instance.CreateEffect(Player.Instance.Character.gameObject, effectName, null);
        }
        void console_Animation(string animationName)
        {
            MBConsole.AddToConsole("Playing animation: " + animationName + " on player");
            Player.Instance.Character.AnimationController.SetReaction(animationName);
        }
        public void console_SetFarCam(bool toggle, float zoomLevel)
        {
            float newZoom = zoomLevel;
            // Values outside 0 to 1 are clamped and reported. For example, 1.4 becomes 1 and the
            // console prints the new value.
            if (zoomLevel < 0 || zoomLevel > 1)
            {
                newZoom = Mathf.Clamp(zoomLevel, 0f, 1f);
                MBConsole.AddToConsole("Zoom Level outside bounds (0-1). Clamping to " + newZoom);
            }
            WytchCamera.Instance.SetCamDistance(toggle, newZoom);
        }

        /// <summary>
        /// true hides the HUD, clears the highlighted object and stops the player from highlighting
        /// objects. false restores the UI and highlights.
        /// </summary>
        public void console_HideHUD(bool toggle)
        {
            MBConsole.Instance.CloseConsole();
            UIManager.Instance.SetUIVisibility(!toggle);
            RenderEvents.Instance.SendHighlightedObject.Run(null);
            Player.Instance.disableHighlights = toggle;
        }

        public void console_HidePlayer(bool toggle)
        {
            MBConsole.Instance.CloseConsole();
            Engine.Instance.QuestSpecialEvents.TurnInvisibleWithMovement(toggle);
        }


        /// <summary>
        /// Takes scene names from their build-settings paths without the extension. For example,
        /// "Assets/Scenes/Forest.unity" gives "Forest".
        /// </summary>
        private List<string> console_changeSceneAutoComplete()
        {
            var scenes = new List<string>();
            for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                string sceneName = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
                scenes.Add(sceneName);
            }
            return scenes;
        }

        void console_ChangeScene(string scene)
        {
            MBConsole.Instance.CloseConsole();
            // Loads the scene directly, without ChangeScene's loading screen or transition
            // statics. OnSceneLoaded still runs InitializeScene for it.
            SceneManager.LoadSceneAsync(scene);
        }

        public void console_HidePrompts(bool toggle)
        {
            MBConsole.Instance.CloseConsole();
            // Passing true to GetComponentsInChildren also finds prompts under inactive objects,
            // so prompts hidden right now are switched as well.
            var promptList = UIManager.Instance.GetComponentsInChildren(typeof(InputPrompt), true);
            foreach (var prompt in promptList)
            {
                var inputPrompt = (InputPrompt)prompt;
                inputPrompt.promptImage.enabled = !toggle;
            }
        }
        #endregion


        #region Re-Write
        private void OnApplicationQuit()
        {
            IsApplicationQuitting = true;
        }

        // Console events
        private void Event_ConsoleOpened()
        {
            // Unlike the pause events, these handlers ease timeScale through the tweened path of
            // Pause.
            Pause(true);
        }

        private void Event_ConsoleClosed()
        {
            Pause(false);
        }
        #endregion

    }
}
