/*
 * Root save record for one game; only fields marked JsonProperty are written, because of opt-in
 * member serialization. ForEachData visits nested save data depth first and the root last,
 * skipping scene data for scenes other than the active one. UpdateData uses that walk to refresh
 * every record.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Wytchwood
{
    [JsonObject( MemberSerialization.OptIn )]
    public class GameData : SaveData
    {
        public GameData()
        {
        }
        
        /// <summary>
        /// Starts with an empty scene list before CollectAllData runs.
        /// </summary>
        public GameData( string uid )
        {
            this.uid = uid;
            SceneData = new List<SceneData>();
            
            CollectAllData();
        }
        
        [JsonProperty] public float PlayTime;
        
        [JsonProperty] public List<string> ConsoleCommands = new List<string>();
        
        [JsonProperty] public int Slot;
        
        [JsonProperty] public string Version;

        [JsonProperty] public DateTime TimeSaved;

        [JsonProperty] public PlayerData PlayerData;

        [JsonProperty] public TimeData TimeData;

        [JsonProperty] public List<SceneData> SceneData;

        /// <summary>
        /// t.Hours is the hours part within a day, so 3725 seconds gives 01h:02m and 90000 seconds
        /// (one day, one hour) gives 01h:00m.
        /// </summary>
        public string ToPlayTimeString()
        {
            TimeSpan t = TimeSpan.FromSeconds(PlayTime);
            return $"{t.Hours:D2}h:{t.Minutes:D2}m";
        }
        
        /// <summary>
        /// Returns false as soon as any visit returns false, without visiting the rest or this
        /// object. Otherwise it returns the result of action on this object, which always comes
        /// last.
        /// </summary>
        public bool ForEachData( Func<SaveData,bool> action )
        {
            foreach (var fieldInfo in allMemberFields )
            {
                var member = fieldInfo.GetValue( this );
                var saveData = member as SaveData;
                if (saveData != null)
                {
                    if ( saveData is SceneData )
                    {
                        var sceneData = saveData as SceneData;
                        var activeScene = SceneManager.GetActiveScene();
                        // Scene data is matched by UID against the active scene's name, so other
                        // scenes' data are left out of the walk.
                        if (activeScene.name != sceneData.UID )
                        {
                            continue;
                        }
                    }

                    if ( !saveData.ForEachData( action ) )
                    {
                        return false;
                    }
                }
            }
            
            foreach (var list in allDataLists)
            {
                foreach ( SaveData saveData in list )
                {
                    if ( saveData is SceneData )
                    {
                        var sceneData = saveData as SceneData;
                        var activeScene = SceneManager.GetActiveScene();
                        if (activeScene.name != sceneData.UID )
                        {
                            continue;
                        }
                    }
                    if ( !saveData.ForEachData( action ) )
                    {
                        return false;
                    }
                }
            }

            return action( this );
        }
        
        /// <summary>
        /// TimeSaved uses local time. With children, every visited record, including this one, runs
        /// UpdateDataInternal; each exception is logged and the walk goes on, because the callback
        /// always returns true.
        /// </summary>
        public override void UpdateData( bool includeChildren = true)
        {
            TimeSaved = DateTime.Now;

            if (includeChildren)
            {
                ForEachData( saveData =>
                {
                    try
                    {
                        saveData.UpdateDataInternal();
                    }
                    catch ( Exception e )
                    {
                        Debug.LogException( e );
                    }
                    return true; 
                } );
            }
            else
            {
                try
                {
                    UpdateDataInternal();
                }
                catch ( Exception e )
                {
                    Debug.LogException( e );
                }
            }
        }
    }
}
