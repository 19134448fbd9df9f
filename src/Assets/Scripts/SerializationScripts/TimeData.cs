/*
 * Saves and restores the TimeManager's day, time and special-moon fields on top of SaveData.
 * UpdateDataInternal copies them out of TimeManager, and InitObjectFromData writes them back and
 * then calls SetTodaysMoonPhase.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class TimeData : SaveData
    {
        [JsonProperty]
        public float Time;

        /// <summary>
        /// A fresh save starts on day 1.
        /// </summary>
        [JsonProperty]
        public int Day = 1;

        [JsonProperty]
        public int SpecialMoon;

        [JsonProperty]
        public int SpecialMoonUntil;
        
        public TimeData(string uid) : base(uid) { }

        public override bool InitObjectFromData(GameObject gameObject)
        {
           
			// Returns without touching TimeManager when the base restore fails.
			if(!base.InitObjectFromData(gameObject))
            {
                return false;
            }

            TimeManager.Instance.Day = Day;
            TimeManager.Instance.Time = Time;

            TimeManager.Instance.specialMoon = SpecialMoon;
            TimeManager.Instance.specialMoonUntil = SpecialMoonUntil;
            // Runs last, after the day and both moon fields are restored.
            TimeManager.Instance.SetTodaysMoonPhase();

            return true;
        }

        public override void UpdateDataInternal()
        {
            base.UpdateDataInternal();
            
            Day = TimeManager.Instance.Day;
            SpecialMoon = TimeManager.Instance.specialMoon;
            SpecialMoonUntil = TimeManager.Instance.specialMoonUntil;

            // Once the day has ended, time is saved as 0, so loading restores time 0 of the saved
            // Day.
            if (TimeManager.Instance.DayEnded)
            {
                Time = 0;
                return;
            }
            Time = TimeManager.Instance.Time;
        }
	}
}
