using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public class TimeLightSettings : ScriptableObject
    {
        [SerializeField, Tooltip("Total time of the day in minutes")]
        private float totalDayTime;

        [SerializeField, Tooltip("Time (in minutes) the day is halfway")]
        private float midDayTime;

        [SerializeField, Tooltip("Time (in minutes) the day starts to conclude")]
        private float conclusionStartTime;

        [SerializeField, Tooltip("Time (in minutes) when the player tries to turn on their lamp")]
        private float lampOnTime;

        [SerializeField, Tooltip("Time (in minutes) when the end day audio starts playing")]
        private float endDayAudioStartTime;

        [SerializeField, Tooltip("Length of a week (see MoonPhases.cs)")]
        public int WeekLength = 6;

        /// <summary>
        /// Total time of the day in seconds
        /// </summary>
        public float TotalDayTime => totalDayTime * 60;

        /// <summary>
        /// Time (in seconds) the day starts to conclude
        /// </summary>
        public float ConclusionStartTime => conclusionStartTime * 60;

        /// <summary>
        /// Time (in seconds) the day is halfway
        /// </summary>
        public float MidDayTime => midDayTime * 60;

        /// <summary>
        /// Time (in seconds) when the player tries to turn on their lamp
        /// </summary>
        public float LampOnTime => lampOnTime * 60;

        /// <summary>
        /// Time (in seconds) when the end day audio starts playing
        /// </summary>
        public float EndDayAudioStartTime => endDayAudioStartTime * 60;

        // Events
        public List<WytchEvent> midDayEvent, conclusionStartEvent, dayEndEvent;
        
        [Range(0f, 100f)] 
        public float DebugTimeScale = 1f;
    }
}
