/*
 * Provides the base for every saveable record: a tree of SaveData nodes that Newtonsoft writes to
 * and reads from JSON. A node's children are held either in public fields of a SaveData subtype or
 * in public generic lists of one. CollectAllData finds those children by reflection and caches
 * them. It runs once in the uid constructor and again after deserialization, and both tree walks
 * use that cache. FindData and RemoveData search by uid through those walks; a removal drops the
 * node, or, for objects first placed in the scene, only flags them for despawn. UpdateData copies
 * live transform state into the tree before saving, and InitObjectFromData later binds a node back
 * to a GameObject or destroys that object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;
using Newtonsoft.Json;
using System;
using MBEvents;

namespace Wytchwood
{
    /// <summary>
    /// OptIn means only members marked [JsonProperty] reach the JSON, so the reflection caches and
    /// the bound GameObject stay runtime-only and are rebuilt after load.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SaveData
    {
        [JsonProperty]
        public bool IsOriginalSceneObject = false;
        [JsonProperty]
        public bool DespawnObject = false; // This is only used for original scene objects - whereas non-original objects get removed from the data altogether.
        [JsonProperty]
        public string PrefabPath;
        [JsonProperty]
        public string PrefabGuid;
        [JsonProperty]
        public SerializableTransform Transform;

        [JsonProperty]
        protected string uid; // this is for player, scene, gameobject's, and resource objects.

        protected List<FieldInfo> allMemberFields; // There should be no names collisions with fields. IE GroundItemData can't have childrenGroundItemData and ChildrenGroundItemData.
        /// <summary>
        /// Holds the list objects as they were when CollectAllData ran, not the fields themselves,
        /// so a list field reassigned later is not walked until CollectAllData runs again.
        /// </summary>
        protected List<IList> allDataLists;

        /// <summary>
        /// Live object this record is bound to, set by InitDataFromObject or InitObjectFromData and
        /// never serialized.
        /// </summary>
        GameObject gameObject;
        public string UID { get { return uid; } }
        public GameObject GameObject { get { return gameObject; } }

        /// <summary>
        /// Leaves the child caches unset; the OnDeserialized callback fills them once JSON has
        /// populated the fields.
        /// </summary>
        public SaveData() { }
		public SaveData(string uid)
        {
            this.uid = uid;

            // Derived-class field initializers run before this base constructor body, so lists
            // created in initializers are cached here, but lists assigned in a derived constructor
            // body are not.
            CollectAllData();
        }

        /// <summary>
        /// Takes a snapshot: remembers the object and its prefab identity and, when a transform is
        /// requested and the object exists, wraps its transform; sceneData is not used by this base
        /// version.
        /// </summary>
        public virtual void InitDataFromObject(SceneData sceneData, GameObject gameObject, string prefabPath, string prefabGuid, bool hasTransform)
        {
            this.gameObject = gameObject;
            PrefabPath = prefabPath;
            PrefabGuid = prefabGuid;
            if (hasTransform && gameObject != null) {
                Transform = new SerializableTransform(gameObject.transform);
            }
        }

        public virtual bool InitObjectFromData(GameObject gameObject)
        {
            // A despawn flag set by RemoveChild on an original scene object makes loading destroy
            // the scene copy instead of binding it; false tells the caller there is no object to
            // use.
            if (DespawnObject)
            {
                GameObject.DestroyImmediate(gameObject);
                return false;
            }

            this.gameObject = gameObject;
            if (Transform != null)
            {
                // Reconnects the saved transform to the live one so later Transform.Update calls
                // read from this object.
                Transform.Transform = GameObject.transform;
            }

            return true;
        }

        protected void CollectAllData()
        {
            // Only public instance fields are scanned, so children kept in private or protected
            // fields are never walked through these caches.
            FieldInfo[] fields = GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            allDataLists = new List<IList>();
            allMemberFields = new List<FieldInfo>();

            foreach (FieldInfo field in fields)
            {
                // IsSubclassOf is false for SaveData itself, so a field typed exactly as SaveData
                // is not cached as a child; only derived types count.
                if (field.FieldType.IsSubclassOf(typeof(SaveData))) {
                    allMemberFields.Add(field);
                } else 

                if (field.FieldType.IsGenericType)
                {
                    var type = field.FieldType.GetGenericArguments();
                    // Any generic type with one SaveData-derived argument qualifies, e.g.
                    // List<SceneData>.
                    if (type.Length == 1 && type[0].IsSubclassOf(typeof(SaveData)))
                    {
                        IList list = field.GetValue(this) as IList;
                        allDataLists.Add(list);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the post-order walk, so descendants are checked before this node; the first match
        /// stops the walk, and null means no node in this subtree has the uid.
        /// </summary>
        public SaveData FindData(string uid)
        {
            SaveData result = null;
            ForEachData((saveData) => {
                if (saveData.UID == uid)
                {
                    result = saveData;
                    return false;
                }

                return true;
            });

            return result;
        }

        /// <summary>
        /// Uses the parent-child walk so the owner of the match is known; this node is never
        /// offered as a child, so only descendants can be removed.
        /// </summary>
        public void RemoveData(string uid)
        {
            SaveData resultParent = null;
            SaveData result = null;
            ForEachData((parent, saveData) => {
                if (saveData.UID == uid)
                {
                    result = saveData;
                    resultParent = parent;
                    return false;
                }

                return true;
            });


            if (result == null)
            {
                Debug.LogError($"Error trying to find uid: {uid}. Could not remove.");
                return;
            }

            // Detaches from the direct parent only, so with duplicate uids just the first match in
            // pre-order is affected.
            resultParent.RemoveChild(result);
        }

        /// <summary>
        /// Matches by reference, member fields first and then list entries. Original scene objects
        /// stay in the tree with DespawnObject set so the next load can destroy their scene copies,
        /// while spawned objects are cut out entirely.
        /// </summary>
        void RemoveChild(SaveData data)
        {
            foreach (FieldInfo allMember in allMemberFields)
            {
                SaveData memberData = allMember.GetValue(this) as SaveData;
                if (memberData == data)
                {
                    if (data.IsOriginalSceneObject)
                    {
                        data.DespawnObject = true;
                    }
                    else
                    {
                        allMember.SetValue(this, null);
                    }
                    
                    return;
                }
            }

            foreach (IList allData in allDataLists)
            {
                for (int i = 0; i < allData.Count; i++)
                {
                    SaveData allDataT = allData[i] as SaveData;
                    if (allDataT == data)
                    {
                        if (data.IsOriginalSceneObject)
                        {
                            data.DespawnObject = true;
                        }
                        else
                        {
                            allData.RemoveAt(i);
                        }

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Post-order walk: member-field children, then list children, each recursively, then the
        /// action on this node. A false anywhere stops the whole walk and propagates; otherwise the
        /// result is the action's value for this node.
        /// </summary>
        public virtual bool ForEachData(Func<SaveData, bool> action)
        {
            for (int i = 0; i < allMemberFields.Count; i++)
            {
                var saveData = allMemberFields[i].GetValue(this) as SaveData;
                if (saveData != null)
                {
                    if (!saveData.ForEachData(action))
                    {
                        // This will return if you wanted to break out of the loop
                        return false;
                    }
                }
            }

            for (int i = 0; i < allDataLists.Count; i++)
            {
                for (int j = 0; j < allDataLists[i].Count; j++)
                {
                    var saveData = allDataLists[i][j] as SaveData;
                    if (saveData != null)
                    {
                        if (!saveData.ForEachData(action))
                        {
                            // This will return if you wanted to break out the loop inside the action
                            return false;
                        }
                    }
                }
            }

            return action(this);
        }

        /// <summary>
        /// Pre-order over parent-child pairs: the action sees each edge before the child's subtree
        /// is walked, the root is never passed as a child, and true means the walk finished without
        /// a stop.
        /// </summary>
        public virtual bool ForEachData(Func<SaveData, SaveData, bool> action)
        {
            for (int i = 0; i < allMemberFields.Count; i++)
            {
                var saveData = allMemberFields[i].GetValue(this) as SaveData;
                if (saveData != null)
                {
                    if (!action(this, saveData))
                    {
                        // This will return if you wanted to break out of the loop
                        return false;
                    }

                    if (!saveData.ForEachData(action))
                    {
                        // This will return if you wanted to break out the loop inside the action
                        return false;
                    }
                }
            }

            for (int i = 0; i < allDataLists.Count; i++)
            {
                for (int j = 0; j < allDataLists[i].Count; j++)
                {
                    var saveData = allDataLists[i][j] as SaveData;
                    
                    if (!action(this, saveData))
                    {
                        // This will return if you wanted to break out of the loop
                        return false;
                    }

                    if (!saveData.ForEachData(action))
                    {
                        // This will return if you wanted to break out the loop inside the action
                        return false;
                    }
                }
            }

            return true;
        }

        // This will update all data based on the data's current state
        public virtual void UpdateData(bool includeChildren = true)
        {
            if (includeChildren)
            {
                // With children included, every node in the subtree runs UpdateDataInternal, this
                // node last.
                ForEachData((saveData) =>
                {
                    saveData.UpdateDataInternal();
                    return true;
                });
            }
            else
            {
                UpdateDataInternal();
            }
        }

        public virtual void UpdateDataInternal()
        {
            if (this.Transform != null)
            {
                // Copies the bound live transform into the serializable form so the next save
                // holds current values.
                Transform.Update();
            }
        }

        /// <summary>
        /// Newtonsoft honours these System.Runtime.Serialization callback attributes; both route to
        /// overridable hooks.
        /// </summary>
        [OnSerializing]
        internal void OnSerializing(StreamingContext context)
        {
            OnBeforeSerialize();
        }

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            OnAfterDeserialized();
        }

        protected virtual void OnBeforeSerialize() { }
        protected virtual void OnAfterDeserialized()
        {
            // Rebuilds the child caches now that JSON has filled the fields; overrides must call
            // this base version or walks over this node find no caches.
            CollectAllData();
        }

        public override string ToString()
        {
            return $"{uid}, {GetType()} - IsOriginalSceneObject: {IsOriginalSceneObject}, DespawnObject: {DespawnObject}, PrefabPath: {PrefabPath}, PrefabGuid: {PrefabGuid}, Transform: {Transform}, GameObject: {GameObject}";
        }
    }
}
