/*
 * Links a scene object to its save record through a UID. On startup it waits for the engine, then
 * either restores the object from saved data or builds a new record from the object. When the
 * object is destroyed during play, it deletes that record.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Wytchwood
{
    [DisallowMultipleComponent]
    public class SaveDataTag : MonoBehaviour
    {
        public string UID;
        public SaveDataType SaveDataType;
        public string PrefabPath;
        public string PrefabGuid;

        SaveData data;
        bool initialized = false;

        // Uses awake because we may trigger this OnDestroy right after spawning and never call start
        void Awake()
        {
            // Only a blank UID is replaced, so a UID already set on the object is the one Start
            // uses for the save lookup.
            if (string.IsNullOrEmpty(UID))
            {
                GenerateUID();
            }
        }

        IEnumerator Start()
        {
            // Polls every 0.01 seconds until Engine reports ready, and only then runs the save
            // lookup.
            while (!Engine.Instance.IsReady)
            {
                yield return new WaitForSeconds(0.01f);
            }

            data = SaveManager.Instance.GetData<SaveData>(UID);
            if (data == null)
            {
                data = SaveManager.Instance.CreateData(UID, SaveDataType) as SaveData;
                data.IsOriginalSceneObject = true;
                data.InitDataFromObject(SaveManager.Instance.GetCurrentSceneData(), gameObject, PrefabPath, PrefabGuid, true);
            }
            else
            {
                data.InitObjectFromData(gameObject);
            }

            initialized = true;
        }

        public void GenerateUID()
        {
            // For example, an object named Barrel gets Barrel_ followed by a new GUID, so objects
            // with the same name still get distinct UIDs.
            UID = name + "_" + Guid.NewGuid();
        }

        void OnDestroy()
        {
            // Records survive quitting and scene changes. The warning shows only for objects whose
            // Start has finished.
            if (!Engine.IsApplicationQuitting && !Engine.IsTransitioningScene)
            {
                if (SaveManager.Instance.GetData<SaveData>(UID) != null)
                {
                    SaveManager.Instance.RemoveData(UID);
                }
                else
                {
                    if (initialized)
                    {
                        Debug.LogWarning("Tried to Remove data, but data could not be found. " + UID);
                    }
                }
            }
        }
    }

}
