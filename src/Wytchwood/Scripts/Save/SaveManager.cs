/*
 * Owns the single in-memory GameData tree and moves it between memory, platform storage and the
 * live scene. Derived classes supply the storage primitives (directory, file listing, existence,
 * read, write, delete), mostly reporting through completion callbacks that this class turns into
 * events, console output and engine calls. Saving refreshes the tree from live objects, serializes
 * it with shared settings and writes it to a numbered slot file; loading deserializes a slot and
 * replaces GameData. Scene records are built from children of the engine's initializer object.
 * SetupCurrentScene then spawns prefab instances for saved records that the open scene lacks.
 */
using MBEvents;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Wytchwood
{
    public abstract class SaveManager
    {
        private static SaveManager instance;
        public static SaveManager Instance { get { return instance; } }

        /// <summary>
        /// Callback shapes the platform read, write and delete methods report through; the bool is
        /// the success flag.
        /// </summary>
        public delegate void OnReadCompleteCallback(string jsonResult, string filePath);
        public delegate void OnWriteCompleteCallback(bool result, string filePath);
        public delegate void OnDeleteCompleteCallback(bool result, string filePath);
        
        /// <summary>
        /// Raised from WriteComplete and DeleteComplete with the success flag and path, before the
        /// console message.
        /// </summary>
        public MBEvent<bool, string> SaveEvent_WriteComplete { get; } = new MBEvent<bool, string>();
        public MBEvent<bool, string> SaveEvent_DeleteComplete { get; } = new MBEvent<bool, string>();

        public const string DirectoryName = "Wytchwood";
        public const string SaveFileName = "SaveGame";
        protected const string SaveFileExtension = ".sav";

        public GameData GameData;

        JsonSerializerSettings jsonSerializerSettings;

        protected abstract string GetPlatformGameDirectory();
        protected abstract FileInfo[] CreateSaveFileList();
        public abstract bool DoesFileExist(string path);
        public abstract void ReadFileData(string filePath, OnReadCompleteCallback cb = null);
        public abstract string GetFileDataJson(string filePath);
        public abstract void WriteFileData(string filePath, string jsonData, OnWriteCompleteCallback cb = null, bool preferences = false);
        public abstract void DeleteFileData(string filePath, OnDeleteCompleteCallback cb = null);

        /// <summary>
        /// Only derived classes can assign this; dataString exposes it read-only.
        /// </summary>
        protected string _dataString = string.Empty;
        public string dataString
        {
            get
            {
                return this._dataString;
            }
        }

        public SaveManager()
        {
            // Each construction replaces the static instance, so Instance returns the manager
            // built last.
            instance = this;
            jsonSerializerSettings = new JsonSerializerSettings();
            // Unity vector values go through VectorConverter, and this one settings object serves
            // every read and write below, so saved and loaded shapes match.
            jsonSerializerSettings.Converters = new JsonConverter[] { new UnityJsonConverters.VectorConverter() };
            jsonSerializerSettings.DefaultValueHandling = DefaultValueHandling.Ignore; // This is used to omit values that are default values (null, etc)
        }

        /// <summary>
        /// Hooks for platform managers; the base needs no setup and reports ready at once.
        /// </summary>
        public virtual void Init()
        {
          
        }

        public virtual bool IsReady()
        {
            return true;
        }

        protected string GetGameDirectoryPath()
        {
            // With a single argument Path.Combine returns the platform directory unchanged.
            return Path.Combine(GetPlatformGameDirectory());
        }

        protected string GetGameDataPath(int slot) // Not sure if this is the best approach to allow for multiple saves. I think we'll have something in the player prefs or just a flat files that points to the latest save.
        {
            // Slot 3 gives "SaveGame3.sav" inside the platform directory; FindSaveGameSlots parses
            // the number back out of this pattern.
            return Path.Combine(GetPlatformGameDirectory(), SaveFileName + slot + SaveFileExtension);
        }

        public T GetData<T>(string uid, string sceneUID = null) where T : SaveData
        {
            // With no scene uid the whole game tree is searched; otherwise the scene record must
            // exist, since its FindData is called directly. A record of another type comes back as
            // null from the as-cast.
            SaveData sceneData = string.IsNullOrEmpty(sceneUID) ? GameData : GameData.FindData(sceneUID);
            T result = sceneData.FindData(uid) as T;
            return result;
        }

        public SceneData GetCurrentSceneData() {
            Scene scene = SceneManager.GetActiveScene();
            // Scene records use the scene name as uid, matching CheckToAddSceneData.
            SceneData data = GetData<SceneData>(scene.name);
            if (data == null) {
                Debug.LogError($"Didnt have scene saved data for: {scene.name}. Checking to create");
                // Reached only on a miss, so a scene with no record in this save gets one built
                // here from the initializer.
                CheckToAddSceneData(scene.name);
                data = GetData<SceneData>(scene.name);
                if (data == null) {
                    Debug.LogError($"SceneData for : {scene.name} could not be found. It's possible that this save file was created when scenes were missing in the build list. Defaulting to witchhouse_house scene data");
                    // Falls back to the first entry of GameData.SceneData, which therefore must
                    // hold at least one record.
                    return GameData.SceneData[0];
                }

                return data;
            }
            else
            {
                return data;
            }
        }

        public T CreateData<T>(string uid) where T : SaveData
        {
            // T needs a public constructor taking one string, which also runs CollectAllData; the
            // object is built before the uid check, so an empty uid still constructs it before
            // throwing.
            T result = (T)Activator.CreateInstance(typeof(T), new object[] { uid });

            if (string.IsNullOrEmpty(uid))
            {
                throw new NotImplementedException("Creating Save Data without uid is currently not supported (no reason for it yet).");
            }
            
            return result as T;
        }

        public SaveData CreateData(string uid, SaveDataType saveDataType)
        {
            // The enum member name must equal a class name in the Wytchwood namespace, e.g. a
            // member named SceneData resolves Wytchwood.SceneData; without an assembly name
            // Type.GetType looks only in the calling assembly and the core library.
            Type type = Type.GetType($"Wytchwood.{saveDataType.ToString()}");
            if (type == null)
            {
                throw new Exception("Null Type");
            }

            SaveData result = Activator.CreateInstance(type, new object[] { uid }) as SaveData;

            if (string.IsNullOrEmpty(uid))
            {
                throw new NotImplementedException("Creating Save Data without uid is currently not supported (no reason for it yet).");
            }

            return result;
        }

        public void RemoveData(string uid)
        {
            // Only the active scene's subtree is searched, so records outside it cannot be removed
            // through this method.
            SceneData sceneData = GetCurrentSceneData();
            sceneData.RemoveData(uid);
        }

        /// <summary>
        /// Picks the initializer child named after the scene, else the "default" child, which must
        /// have "scene" and "map" children. It builds a scene record (uid = scene name) and a map
        /// record (uid = name + "_map") from them and adds only the scene record to
        /// GameData.SceneData. There is no duplicate check; the callers here use it only on fresh
        /// data or after a lookup miss.
        /// </summary>
        bool CheckToAddSceneData(string sceneName) {
            GameObject initializer = Engine.Instance.GameDataInitializer;
            Transform defaultInitializer = initializer.transform.Find("default");
            // If neither the named child nor "default" exists, currentTransform is null and the
            // Find below throws.
            Transform currentTransform = initializer.transform.Find(sceneName) ?? defaultInitializer;
            GameObject sceneDataObject = currentTransform.Find("scene")?.gameObject;
            GameObject mapDataObject = currentTransform.Find("map")?.gameObject;
            if (sceneDataObject == null) {
                Debug.LogError($"{currentTransform.name}'s initializer has no scene object (_GameDataInitializer prefab needs updating).");
                return false;
            }
            if (mapDataObject == null) {
                Debug.LogError($"{currentTransform.name}'s initializer has no map object (_GameDataInitializer prefab needs updating).");
                return false;
            }

            SceneData data = CreateData<SceneData>( $"{sceneName}");
            MapInformationData mapData = CreateData<MapInformationData>($"{sceneName}_map");
            // The map record is initialized against the new scene record; any attachment between
            // them is left to MapInformationData's override.
            data.InitDataFromObject(data, sceneDataObject.gameObject, null, "", false);
            mapData.InitDataFromObject(data, mapDataObject.gameObject, null, "", false);

            GameData.SceneData.Add(data);

            return true;
        }

        /// <summary>
        /// Replaces GameData with a fresh tree for the slot, e.g. slot 2 gets uid "game_data_2";
        /// nothing reaches disk until SaveGameData.
        /// </summary>
        public void CreateNewGameData(int slot, GameObject initializer)
        {
            Debug.Log("CreateNewGameData()");

            GameData = new GameData("game_data_" + slot);
            GameData.Slot = slot;
            GameData.Version = "0.1";
            GameData.PlayTime = 0;
            GameData.TimeSaved = DateTime.Now.ToLocalTime();
            GameData.PlayerData = new PlayerData("player");

            GameData.TimeData = new TimeData("time");
            // Binds the time record to the TimeManager's object now; DespawnObject is still false
            // on fresh data, so this never destroys it.
            GameData.TimeData.InitObjectFromData(TimeManager.Instance.gameObject);

            GameData.PlayerData.InventorySlots = new List<InventorySlot>();
            GameData.PlayerData.HiddenInventorySlots = new List<InventorySlot>();
            GameData.PlayerData.QuestItemInventorySlots = new List<InventorySlot>();
            GameData.PlayerData.PlayerToolInventorySlots = new List<InventorySlot>();
            GameData.PlayerData.DiscoveredRecipes = new List<string>();
            GameData.PlayerData.ViewedRecipes = new List<string>();
            GameData.PlayerData.AddedQuests = new List<string>();
            GameData.PlayerData.ObjectivesComplete = new List<string>();
            GameData.PlayerData.ObjectiveCounter = new List<ObjectiveCounter>();

            // Pre-fills empty slots numbered 0 to count-1 from the player settings, and the tool
            // slots follow the same scheme.
            for (int i = 0; i < Engine.Instance.PlayerSettings.playerInventorySlots; i++)
            {
                GameData.PlayerData.InventorySlots.Add(new InventorySlot(null, i));
            }
            for (int i = 0; i < Engine.Instance.PlayerSettings.playerToolInventSlots; i++)
            {
                GameData.PlayerData.PlayerToolInventorySlots.Add(new InventorySlot(null, i));
            }

            List<string> ignoreScenes = new List<string>(new string[] { "MainMenu" });
            // Each build scene except MainMenu is offered a record, named from its path without
            // folder or extension, so successful records sit in GameData.SceneData in build order.
            for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
            {
                string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
                string sceneName = Path.GetFileNameWithoutExtension(scenePath);

                if (!ignoreScenes.Contains(sceneName))
                {
                    CheckToAddSceneData(sceneName);
                }
            }
        }

        // Returns a list of the slot #'s of the saved games. EX slot 1,2,4
        public List<int> FindSaveGameSlots()
        {
            // The listing comes from the platform class; each name is checked for the SaveGame
            // prefix and its slot number parsed out.
            FileInfo[] saveFiles = CreateSaveFileList();
            Debug.Log("CreateSaveFileList() finished");

            List<int> slots = new List<int>(saveFiles.Length);
            for (int i = 0; i < saveFiles.Length; i++)
            {
                Debug.Log(string.Format("Checking slot {0}...", i));
                string sourcePhrase = saveFiles[i].Name;
                // A name shorter than the prefix makes Substring throw, so every listed name must
                // be at least that long.
                if (sourcePhrase.Substring(0, SaveFileName.Length) == SaveFileName) { // Make sure is game data file
                    int result;
                    // The 4 is the length of ".sav": "SaveGame12.sav" has length 14, so the middle
                    // is Substring(8, 2) = "12". An unparsable middle leaves result at 0, and slot
                    // 0 is then checked.
                    int.TryParse(sourcePhrase.Substring(SaveFileName.Length, sourcePhrase.Length - SaveFileName.Length - 4), out result);
                    // Rebuilds the path from the parsed number and tests it, so only names in
                    // exact slot form are counted.
                    if (GameDataExists(result))
                    {
                        slots.Add(result);
                    }
                }
            }

            return slots;
        }
        public bool GameDataExists(int slot)
        {
            Debug.Log(string.Format("GameDataExists({0})", slot));
            return DoesFileExist(GetGameDataPath(slot));
        }
        public void LoadGameData(int slot)
        {
            // The platform read reports through ReadComplete, which is where GameData is replaced.
            ReadFileData(GetGameDataPath(slot), ReadComplete);
        }

        /// <summary>
        /// Synchronous read that returns a separate tree without touching GameData; null when
        /// parsing fails.
        /// </summary>
        public GameData GetGameDataFromSlot(int slot) {
            string path = GetGameDataPath(slot);
            string json = GetFileDataJson(path);
            return GetGameData(json, path);
        }

        void ReadComplete(string jsonResult, string filePath)
        {
            try
            {
                // Deserialization runs each record's OnDeserialized hook, rebuilding child caches
                // before the engine hears the load succeeded.
                GameData = JsonConvert.DeserializeObject<GameData>(jsonResult, jsonSerializerSettings);

                Engine.Instance.OnSaveGameLoaded(true, filePath);

                Debug.Log("Game data successfully read from: " + filePath);
            }
            catch (Exception e)
            {
                Debug.LogError("Game data FAILED to read from: " + filePath);
                Debug.LogException(e);

                // A failed parse sends the session back to the main menu instead of continuing
                // with the old tree.
                Engine.Instance.QuitToMainMenu();
            }
        }

        GameData GetGameData(string jsonResult, string filePath)
        {
            Debug.Log("GetGameData: " + filePath);
            try
            {
                // This local shadows the GameData field, so the loaded tree is only returned,
                // never stored.
                GameData GameData = JsonConvert.DeserializeObject<GameData>(jsonResult, jsonSerializerSettings);

                Debug.Log("Game data successfully read from: " + filePath);
                return GameData;
            }
            catch (Exception e)
            {
                Debug.LogError("Game data FAILED to read from: " + filePath);
                Debug.LogException(e);
                return null;
            }
        }

        public void SaveGameData()
        {
            if (GameData == null)
            {
                return;
            }

            // Pulls live transforms into every record first, so the JSON reflects the current
            // scene.
            GameData.UpdateData();
            // Sets the slot in the preferences data; this method does not write preferences.
            PreferencesManager.Data.GameSlot = GameData.Slot;

            string filePath = GetGameDataPath(GameData.Slot);
            string jsonData = JsonConvert.SerializeObject(GameData, Formatting.Indented, jsonSerializerSettings);
            // Completion arrives in WriteComplete, which raises SaveEvent_WriteComplete and logs.
            WriteFileData(filePath, jsonData, WriteComplete);
        }

        public string GetLastSaveGamePath() {
            if (GameData == null)
            {
                return null;
            }

            return GetGameDataPath(GameData.Slot);
        }

        void WriteComplete(bool result, string filePath)
        {
            SaveEvent_WriteComplete.Run(result, filePath);

            if (result)
            {
                MBConsole.AddToConsole("Game data successfully saved to: " + filePath, Color.green);
                if (Engine.Instance.HeavyDebugLog) Debug.Log("Game Data Saved");
            }
            else
            {
                MBConsole.AddToConsole("Game data FAILED to save: " + filePath, Color.red);
                if (Engine.Instance.HeavyDebugLog) Debug.LogError("Game Data Failed to save");
            }
        }

        public void DeleteSavedData(int slot)
        {
            string filePath = GetGameDataPath(slot);
            DeleteFileData(filePath, DeleteComplete);
        }

        public void ClearGameData()
        {
            // Resets the preferred slot to -1 and persists preferences before deleting the current
            // slot's file; GameData must be set, and the in-memory tree is left as it is.
            PreferencesManager.Data.GameSlot = -1;
            PreferencesManager.Instance.SavePreferences();

            string filePath = GetGameDataPath(GameData.Slot);
            DeleteFileData(filePath, DeleteComplete);
        }

        void DeleteComplete(bool result, string filePath)
        {
            SaveEvent_DeleteComplete.Run(result, filePath);

            if (result)
            {
                MBConsole.AddToConsole("Game data deleted: " + filePath, Color.green);
                if (Engine.Instance.HeavyDebugLog) Debug.Log("Game Data Cleared");
            }
            else
            {
                MBConsole.AddToConsole("Game data FAILED to delete: " + filePath, Color.red);
                if (Engine.Instance.HeavyDebugLog) Debug.LogError("Game Data Failed to save");
            }
        }

        public void ClearAllGameData()
        {
            PreferencesManager.Data.GameSlot = -1;
            PreferencesManager.Instance.SavePreferences();

            // One delete request goes out per found slot, each reporting through DeleteComplete on
            // its own.
            List<int> slots = FindSaveGameSlots();
            foreach (int slot in slots)
            {
                string filePath = GetGameDataPath(slot);
                DeleteFileData(filePath, DeleteComplete);
            }
        }

        /// <summary>
        /// Rebuilds a scene object for a saved record from its prefab guid. Scene and map records
        /// are skipped, and both a guid and a saved transform are required; each miss returns null,
        /// the last three after logging.
        /// </summary>
        GameObject SpawnObject(string uid, SaveData data)
        {
            if (data is SceneData || data is MapInformationData)
            {
                return null;
            }

            if (string.IsNullOrEmpty(data.PrefabGuid))
            {
                Debug.LogError("No prefab guid assigned to SaveData. Can't spawn object.");
                return null;
            }

            if (data.Transform == null)
            {
                Debug.LogError("SaveData does not have a SerializableTransform instance.");
                return null;
            }

            // new Guid throws on a malformed guid string.
            GameObject prefab = Engine.Instance.FindPrefabByGuid(new Guid(data.PrefabGuid));
            if (prefab == null)
            {
                Debug.LogError($"{uid}: Error spawning object from save data. No prefab found with Guid {data.PrefabGuid}");
                return null;
            }

            GameObject newObj = GameObject.Instantiate(prefab) as GameObject;
            newObj.name = StringE.StripParentheses(newObj.name);
            // Parenting comes before the local values so position, scale and rotation apply
            // relative to LevelRoot.
            newObj.transform.parent = Engine.Instance.LevelRoot;
            newObj.transform.localPosition = data.Transform.LocalPosition;
            newObj.transform.localScale = data.Transform.LocalScale;
            newObj.transform.localEulerAngles = data.Transform.LocalEulerAngles;

            // Keeps a tag already on the prefab or adds one, then stamps the record's uid so later
            // scene setups treat this object as present.
            SaveDataTag tag = newObj.GetComponent<SaveDataTag>() ?? newObj.AddComponent<SaveDataTag>();
            tag.UID = uid;

            return newObj;
        }

        /// <summary>
        /// Works on the active scene and its record. Tagged objects, inactive ones included, mark
        /// records the scene already holds; every other record below the scene record is spawned
        /// from its prefab and bound to its data.
        /// </summary>
        public void SetupCurrentScene() {
            SceneData sceneData = GetCurrentSceneData();
            Scene scene = SceneManager.GetActiveScene();
            GameObject[] valueRootGameObjects = scene.GetRootGameObjects();

            List<SaveDataTag> dataTags = new List<SaveDataTag>();

            for (int i = 0; i < valueRootGameObjects.Length; i++)
            {
                GameObject valueRootGameObject = valueRootGameObjects[i];
                dataTags.AddRange(valueRootGameObject.GetComponentsInChildren<SaveDataTag>(true));
            }

            if (sceneData == null)
            {
                // Falls back to a placeholder record added to GameData under uid "test_scene".
                sceneData = CreateData<SceneData>("test_scene");
                GameData.SceneData.Add(sceneData);
                Debug.LogWarning("Scene data doesn't exist. Treating scene as test scene and creating dummy data.");
            }

            // Handle time management from scene data
            if (sceneData.FreezeTime) {
                TimeManager.Instance.FreezeTime();
            } else {
                TimeManager.Instance.UnfreezeTime();
            }

            // Go through all scene data and initialize all objects that don't have save tags in the scene 
            sceneData.ForEachData((saveData) => {

                bool foundDataTag = false;

                // Container records are never spawned; map records fall through, but SpawnObject
                // returns null for them.
                if ((saveData is GameData || saveData is PlayerData || saveData is SceneData))
                {
                    return true;
                }

                // Linear search per record, so cost grows with the number of records times tags.
                foreach (SaveDataTag tag in dataTags)
                {
                    if (tag.UID == saveData.UID)
                    {
                        foundDataTag = true;
                        break;
                    }
                }

                // did not find datatag in scene for this save data, spawn the object and init from data
                if (!foundDataTag)
                {
                    GameObject obj = SpawnObject(saveData.UID, saveData);
                    if (obj != null)
                    {
                        // Binding still destroys the new instance when the record's DespawnObject
                        // is set.
                        saveData.InitObjectFromData(obj.gameObject);
                    }
                }

                return true;
            });
        }

        /// <summary>
        /// Empty per-platform user hooks.
        /// </summary>
        public virtual void ChangeUser(UInt64 userId) { }
        public virtual void RemoveCurrentUser() {}
    }
}
