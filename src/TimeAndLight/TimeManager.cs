/*
 * Keeps the in-game clock for one day at a time and drives the daily cycle from it. Update
 * advances Time by frame time scaled by the debug time scale, and when Time crosses a threshold
 * from the Engine's TimeLightSettings it runs the matching Engine event once per day; crossing
 * TotalDayTime ends the day and sends the player to the witch house scene. The listeners
 * registered in Awake close the loop: one increments Day when the day ends, another resets Time
 * and the once-per-day flags and picks the moon phase when a day starts.
 */
using MBEvents;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.PostProcessing;

namespace Wytchwood
{
    public class TimeManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; later instances leave it alone and register no
        /// listeners.
        /// </summary>
        public static TimeManager Instance;
        public float Time { get; set; }
        public float DayProgress { get => dayProgress; }
        public bool IsTimeFrozen { get => isTimeFrozen; }
        public float ConclusionProgress { get => conclusionProgress; }
        public int Day { get; set; }
        
        /// <summary>
        /// Weekly phase for the current Day, recomputed on each read; CurrentMoonPhase holds what
        /// SetTodaysMoonPhase actually chose for today.
        /// </summary>
        public MoonPhase MoonPhase { get => GetMoonPhase(Day); }
        
        public bool ResetTimeOnLoad { get; set; }
        public bool DayEnded { get => dayEnded; }
        
        private bool isTimeFrozen;
        private float dayProgress;
        private float conclusionProgress;
        private float endDayAudioProgress;
        /// <summary>
        /// Each fired flag lets its threshold run once per day even though Update checks it every
        /// frame; WorldEvent_DayStarted clears them all.
        /// </summary>
        private bool firedDayConcludingEvent;
        private bool firedMidDayEvent;
        private bool firedDayConcludedEvent;
        private bool firedEndDayAudioEvent;
        private bool dayEnded;

        public MoonPhase CurrentMoonPhase;
        public bool specialMoonInEffect;
        public int specialMoon;
        public int specialMoonDuration;
        public int specialMoonUntil;
        public int specialMoonStartsOn;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;

                // Two listeners hang on Event_DayEnded: this one advances Day, and
                // WorldEvent_DayEnded below runs the configured end-of-day events.
                MonoBehaviourSingleton<Engine>.Instance.Event_DayEnded.AddListener(Event_DayEnded);
                
                MonoBehaviourSingleton<Engine>.Instance.Event_DayStarted.AddListener(WorldEvent_DayStarted);
                MonoBehaviourSingleton<Engine>.Instance.Event_MidDayConcluding.AddListener(WorldEvent_MidDay);
                MonoBehaviourSingleton<Engine>.Instance.Event_DayConcluding.AddListener(WorldEvent_DayConcluding);
                MonoBehaviourSingleton<Engine>.Instance.Event_DayEnded.AddListener(WorldEvent_DayEnded);
            }
        }

        private void Update()
        {
            // While frozen, Time holds and no thresholds fire, but the progress values below are
            // still recomputed from the held Time.
            if (!isTimeFrozen)
            {
                Time += UnityEngine.Time.deltaTime * MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.DebugTimeScale;

                if (Time > MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.MidDayTime && !firedMidDayEvent)
                {
                    MonoBehaviourSingleton<Engine>.Instance.Event_MidDayConcluding.Run();
                    firedMidDayEvent = true;
                    MBConsole.AddToConsole(("TimeManager fired MidDay event"), Color.yellow);
                }

                if (Time > MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.ConclusionStartTime && !firedDayConcludingEvent)
                {
                    MonoBehaviourSingleton<Engine>.Instance.Event_DayConcluding.Run();
                    firedDayConcludingEvent = true;
                    MBConsole.AddToConsole(("TimeManager fired DayConcluding event"), Color.yellow);
                }

                if (Time > MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.EndDayAudioStartTime && !firedEndDayAudioEvent)
                {
                    MBConsole.AddToConsole(("TimeManager posted Play_End_Day event"), Color.yellow);
                    firedEndDayAudioEvent = true;
                }

                // Unlike the other thresholds this block has no fired flag, so it runs on every
                // frame past LampOnTime while the lamp is carried.
                if (Time > MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.LampOnTime)
                {
                    Player player = Player.Instance;
                    bool lampEnabled = player.GetComponentInChildren<Light>().intensity > 0;

                    if (InventoryManager.Instance.GetItemCountByName(player.Character.Inventory, "item_tool_fireflyLamp", false) > 0)
                    {
                        MBConsole.AddToConsole(("TimeManager fired OnEnableLamp event"), Color.yellow);
                    }
                }

                // Event_DayEnded runs before the scene change is requested, so Day is already
                // incremented by then; the flag stops a repeat until the next day starts.
                if (Time > MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.TotalDayTime && !firedDayConcludedEvent)
                {
                    MonoBehaviourSingleton<Engine>.Instance.Event_DayEnded.Run();
                    
                    MonoBehaviourSingleton<Engine>.Instance.Event_ChangeScenes.Run(MonoBehaviourSingleton<Engine>.Instance.PlayerSettings.WitchHouseScene, MonoBehaviourSingleton<Engine>.Instance.PlayerSettings.WitchHouseRespawnEntrance, true);
                    MBConsole.AddToConsole(("TimeManager fired DayConcludedEvent"), Color.yellow);
                    firedDayConcludedEvent = true;
                }
            }

            // Progress values run 0 to 1: with TotalDayTime 600 and ConclusionStartTime 450, Time
            // 525 gives dayProgress 0.875 and conclusionProgress (525-450)/(600-450) = 0.5, and
            // before the start time the negative ratio clamps to 0.
            dayProgress = Mathf.Clamp01(Time / MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.TotalDayTime);
            conclusionProgress = Mathf.Clamp01((Time - MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.ConclusionStartTime) / (MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.TotalDayTime - MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.ConclusionStartTime));
            endDayAudioProgress = Mathf.Clamp01((Time - MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.EndDayAudioStartTime) / (MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.TotalDayTime - MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.EndDayAudioStartTime));
        }

        public MoonPhase GetMoonPhase(int day)
        {
            int weekLength = MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.WeekLength;
            // Days count from 1, so day 1 maps to slot 0; the phase value is 2 to the power of the
            // slot, so with weekLength 7 day 10 gives slot 2 and value 4. Day 0 gives slot -1 and
            // 0.5, which the cast truncates to 0.
            int dayOfWeek = (day - 1) % weekLength;
            return (MoonPhase)(int)Mathf.Pow(2, dayOfWeek);
        }

        public void FreezeTime()
        {
            isTimeFrozen = true;
        }

        public void UnfreezeTime()
        {
            isTimeFrozen = false;
        }

        /// <summary>
        /// Called on Day 5 with duration 3, the override is stored until 8; when SetTodaysMoonPhase
        /// runs at the start of day 6 it takes effect, and the start of day 9 clears it.
        /// </summary>
        public void SetSpecialMoon(int moonNumber, int duration)
        {
            specialMoon = moonNumber;
            specialMoonStartsOn = Day + 1;
            specialMoonUntil = Day + duration;
        }

        public void WorldEvent_MidDay()
        {
            // Runs the configured events in order; once one fires and UI focus is no longer on the
            // game, the remaining ones are skipped.
            foreach (WytchEvent e in MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.midDayEvent)
            {
                if (e.DoEvent(false, false, 0f))
                {
                    if (MonoBehaviourSingleton<UIManager>.Instance.Focus != Focus.GAME)
                        break;
                }
            }
        }

        public void WorldEvent_DayConcluding()
        {
            // Same stop-on-lost-focus rule as WorldEvent_MidDay, for the conclusion-start events.
            foreach (WytchEvent e in MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.conclusionStartEvent)
            {
                if (e.DoEvent(false, false, 0f))
                {
                    if (MonoBehaviourSingleton<UIManager>.Instance.Focus != Focus.GAME)
                        break;
                }
            }
        }

        public void WorldEvent_DayEnded()
        {
            foreach (WytchEvent e in MonoBehaviourSingleton<Engine>.Instance.TimeLightSettings.dayEndEvent)
            {
                if (e.DoEvent(false, false, 0f))
                {
                    if (MonoBehaviourSingleton<UIManager>.Instance.Focus != Focus.GAME)
                        break;
                }
            }
        }

        public void WorldEvent_DayStarted()
        {
            // Runs before SetTodaysMoonPhase so an expired special moon is cleared and today falls
            // back to the weekly phase.
            if (Day > specialMoonUntil)
            {
                specialMoon = 0;
                specialMoonUntil = 0;
            }

            Time = 0f;
            firedMidDayEvent = firedDayConcludingEvent = firedEndDayAudioEvent = firedDayConcludedEvent = dayEnded = false;
            SetTodaysMoonPhase();
        }

        public void SetTodaysMoonPhase()
        {
            if (specialMoon > 0)
            {
                // Values other than 1 to 4 match no case and leave CurrentMoonPhase as it was.
                switch (specialMoon)
                {
                    case 1:
                        CurrentMoonPhase = MoonPhase.BLOOD_MOON;
                        break;
                    case 2:
                        CurrentMoonPhase = MoonPhase.BLUE_MOON;
                        break;
                    case 3:
                        CurrentMoonPhase = MoonPhase.HARVEST_MOON;
                        break;
                    case 4:
                        CurrentMoonPhase = MoonPhase.SUPER_MOON;
                        break;
                }
            }
            else
            {
                CurrentMoonPhase = MoonPhase;
            }
        }

        private void Event_DayEnded()
        {
            MonoBehaviourSingleton<WytchAudio>.Instance.StopMusic();
            // Set inside Event_DayEnded, which Update runs just before requesting the scene
            // change; dayEnded stays true until the next day starts.
            Engine.TransitionIsDayEnd = true;
            Day++;
            dayEnded = true;
        }
    }
}
