/*
 * Keeps the menu settings in the static PreferencesData and stores them as indented JSON in
 * Preferences.json, in SaveManager's directory under the persistent data path. Init asks
 * SaveManager to read the file when it exists and hands the text to ReadComplete. With no file,
 * Init calls ReadComplete directly. ReadComplete always leaves Data set, using defaults when the
 * text is missing or unreadable, then marks the manager ready and runs PrefsEvent_ReadComplete.
 * RemoveCurrentUser clears back to defaults and not-ready, and ChangeUser reads the file again
 * through Init.
 */
using System;
using System.IO;
using MBEvents;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    // The settings the menus change, kept across runs in Preferences.json beside the save games
    public class PreferencesData
    {
        public int GameSlot = -1;
        public string Language;
        public bool DisableRumble;
        public bool CameraSway = true;
        public float TextSpeed = 1f;
        public bool DialogSounds = true;
        public float Volume = 100f;
        public float MusicVolume = 100f;
        public float EffectsVolume = 100f;
    }

    public class PreferencesManager
    {
        public const string FileName = "Preferences.json";

        public static PreferencesManager Instance { get; private set; }
        public static PreferencesData Data { get; private set; } = new PreferencesData();
        public static MBEvent PrefsEvent_ReadComplete { get; } = new MBEvent();

        private bool isReady;

        public PreferencesManager()
        {
            Instance = this;
        }

        private string GetFilePath()
        {
            return Path.Combine(Application.persistentDataPath, SaveManager.DirectoryName, FileName);
        }

        public void Init()
        {
            string path = GetFilePath();
            if (SaveManager.Instance.DoesFileExist(path))
            {
                SaveManager.Instance.ReadFileData(path, ReadComplete);
            }
            else
            {
                // With no file, the null JSON makes ReadComplete fall back to defaults, so
                // listeners of the ready event still run.
                ReadComplete(null, path);
            }
        }

        void ReadComplete(string jsonResult, string filePath)
        {
            try
            {
                // The ?? catches a file holding just the JSON null, which deserializes to null
                // rather than throwing. A field missing from the file keeps its default from
                // PreferencesData, so Volume stays 100.
                Data = (jsonResult == null ? null : JsonConvert.DeserializeObject<PreferencesData>(jsonResult)) ?? new PreferencesData();
            }
            catch (Exception e)
            {
                Debug.LogError("Preferences FAILED to read from: " + filePath + " (" + e.Message + ")");
                Data = new PreferencesData();
            }
            // The flag is set before the event runs, so handlers that check IsReady already see
            // true.
            isReady = true;
            PrefsEvent_ReadComplete.Run();
        }

        public void SavePreferences()
        {
            SaveManager.Instance.WriteFileData(GetFilePath(), JsonConvert.SerializeObject(Data, Formatting.Indented), null, true);
        }

        public bool IsReady()
        {
            return isReady;
        }

        public void RemoveCurrentUser()
        {
            Data = new PreferencesData();
            // Until Init runs again, IsReady is false and Data holds only defaults.
            isReady = false;
        }

        public void ChangeUser(UInt64 userId)
        {
            Init();
        }
    }
}
