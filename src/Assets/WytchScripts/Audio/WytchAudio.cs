/*
 * Owns all game audio as a persistent singleton. Awake builds a movable listener plus 2D, music
 * and ambient sources, and indexes the audio event assets from Engine.Instance.AudioEvents by
 * exact and lowercase name. Each frame, Update crossfades music and ambient toward NextMusic and
 * NextAmbient, eases the music and game mixer volumes in decibels, and moves the listener. The
 * PostEvent overloads resolve names through those dictionaries and play a clip either on the
 * shared 2D sources or on a 3D source kept on the target object. The mixer group fields must be
 * assigned before Awake, because Awake copies them onto the sources it creates.
 */
using MBEvents;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Wytchwood
{
    public class WytchAudio : MonoBehaviourSingleton<WytchAudio>
    {
        /// <summary>
        /// Keyed by each event's exact asset name. It is static and rebuilt by Awake, so lookups
        /// return nothing until an instance has woken.
        /// </summary>
        public static Dictionary<string, WytchAudioEvent> AudioEvents { get; } = new Dictionary<string, WytchAudioEvent>();
        /// <summary>
        /// Keyed by the lowercased name. A name with and without a "play_" prefix counts as one
        /// entry here.
        /// </summary>
        public static Dictionary<string, WytchAudioEvent> AudioEventsLowerCase { get; } = new Dictionary<string, WytchAudioEvent>();

        public AudioMixerGroup MasterGroup;
        public AudioMixerGroup MusicGroup;
        public AudioMixerGroup EffectsGroup;
        public AudioMixerGroup GameGroup;
        public AudioMixerGroup UIGroup;
        public AudioMixerGroup AmbientGroup;

        public GameObject AudioListenererObj { get; private set; }
        public AudioListener AudioListener { get; private set; }
        public AudioSource MusicSource  { get; private set; }
        public AudioSource AmbientSource { get; private set; }

        //the idea here is that running an enumerator on a monobehavior can miss 1 for each, but this way everything is executed in the update manager.
        public AudioClip NextMusic { get; set; }
        /// <summary>
        /// Volume the music source fades up to once its clip equals NextMusic.
        /// </summary>
        public float NextMusicVol { get; set; }
        /// <summary>
        /// Volume units per second. At 1, a fade from full volume to silence takes about one
        /// second.
        /// </summary>
        public float MusicChangeSpeed = 1;

        public AudioClip NextAmbient { get; set; }
        public float NextAmbientVol { get; set; }
        public float AmbientChangeSpeed = 1;

        /// <summary>
        /// Holds a Time.realtimeSinceStartup value. Until that time passes, Update holds music at
        /// no more than 0.25.
        /// </summary>
        public double DisableMusicForTime { get; set; }

        AudioSource play2dSource;
        /// <summary>
        /// Kept apart from play2dSource so that setting a pitch for one event does not change the
        /// pitch of unpitched one-shots.
        /// </summary>
        AudioSource play2dSourcePitched;
        /// <summary>
        /// Smoothed linear volumes that Update converts to decibels. Both start at 0, so game and
        /// music fade in at launch.
        /// </summary>
        float gameVol;
        float musicVol;

        protected override void Awake()
        {
            base.Awake();

            // DontDestroyOnLoad only applies to root objects, so the manager is detached first.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);

            // The listener sits on its own child so Update can move it without moving the manager
            // and its 2D sources.
            AudioListenererObj = new GameObject("AudioListener");
            AudioListenererObj.transform.parent = transform;
            AudioListener = AudioListenererObj.AddComponent<AudioListener>();

            play2dSource = gameObject.AddComponent<AudioSource>();
            play2dSource.spatialBlend = 0;
            play2dSource.outputAudioMixerGroup = UIGroup;

            play2dSourcePitched = gameObject.AddComponent<AudioSource>();
            play2dSourcePitched.spatialBlend = 0;
            play2dSourcePitched.outputAudioMixerGroup = UIGroup;

            MusicSource = gameObject.AddComponent<AudioSource>();
            MusicSource.spatialBlend = 0;
            MusicSource.outputAudioMixerGroup = MusicGroup;
            MusicSource.loop = true;
            MusicSource.volume = 0;

            AmbientSource = gameObject.AddComponent<AudioSource>();
            AmbientSource.spatialBlend = 0;
            AmbientSource.loop = true;
            AmbientSource.outputAudioMixerGroup = AmbientGroup;
            AmbientSource.volume = 0;

            // The dictionaries are static and outlive any instance. Clearing them stops
            // Dictionary.Add from throwing on names left from an earlier Awake.
            AudioEventsLowerCase.Clear();
            AudioEvents.Clear();
            foreach (WytchAudioEvent aud in Engine.Instance.AudioEvents)
            {
                // Resets the timestamp that PostEvent's repeat and cooldown checks compare
                // against.
                aud.LastPlayed = 0;

                if (aud.Clip == null && aud.RandomClips.Count == 0 && !aud.IsStopEvent)
                { 
                    Debug.LogError("Audio Event has no clips, and is not a stop event: " + aud, aud);
                }

                string lowerCase = aud.name.ToLower();
                string nameNoPlayString = lowerCase.Replace("play_", "");
                string nameWithPlayString = "play_" + lowerCase;

                // Treats "x" and "play_x" as the same name, and the first one registered wins. For
                // example, once "Play_Door" is stored as "play_door", a later "Door" builds
                // "play_door" and is skipped.
                if (AudioEventsLowerCase.ContainsKey(lowerCase) || AudioEventsLowerCase.ContainsKey(nameNoPlayString) || AudioEventsLowerCase.ContainsKey(nameWithPlayString))
                {
                    Debug.LogError("Duiplicate Audio Event Name: " + lowerCase);
                    continue;
                }

                AudioEvents.Add(aud.name, aud);
                AudioEventsLowerCase.Add(lowerCase, aud);
            }
        }

        private void Start()
        {
            ApplyVolumePrefs();
        }

        public void StopMusic()
        {
            NextMusic = null;
        }

        private void Update()
        {
            // A clip change fades the current track down. AudioSource volume is clamped to 0–1, so
            // the swap fires once it reaches 0, and the else branch then fades the new clip up to
            // NextMusicVol.
            if (MusicSource.clip != NextMusic)
            {
                MusicSource.volume -= Time.deltaTime * MusicChangeSpeed;
                if (MusicSource.volume <= 0)
                {
                    MusicSource.clip = NextMusic;
                    MusicSource.Play();
                }
            }
            else if(MusicSource.volume < NextMusicVol)
            {
                MusicSource.volume += Time.deltaTime * MusicChangeSpeed;
            }
            

            if (AmbientSource.clip != NextAmbient)
            {
                AmbientSource.volume -= Time.deltaTime * AmbientChangeSpeed;
                if (AmbientSource.volume <= 0)
                {
                    AmbientSource.clip = NextAmbient;
                    AmbientSource.Play();
                }
            }
            else if (AmbientSource.volume < NextAmbientVol)
            {
                AmbientSource.volume += Time.deltaTime * AmbientChangeSpeed;
            }

            // MusicVolume is a 0–100 preference. Dividing by 100 gives the linear target.
            float musicTarget = PreferencesManager.Data.MusicVolume / 100;

            //lower music for a time, so principles can shout over top
            if (DisableMusicForTime > Time.realtimeSinceStartup)
            {
                // Lerp by a fraction of the frame's unscaled time eases toward the target and
                // keeps working while timeScale is 0. At 60 fps, t is about 0.083 per frame.
                musicVol = Mathf.Lerp(musicVol, Mathf.Min(musicTarget, 0.25f), Time.unscaledDeltaTime * 5);
            }
            else
            {
                musicVol = Mathf.Lerp(musicVol, musicTarget, Time.unscaledDeltaTime * 5);
            }

            // Converts linear volume to decibels, so 0.5 gives about -6 dB. Below 0.01 (-40 dB) it
            // snaps to -80, which also avoids Log10(0) = -Infinity.
            float musicVolLog = Mathf.Log10(musicVol) * 20;
            if (musicVol <= 0.01f)
            {
                musicVolLog = -80;
            }

            // This runs every frame, so it replaces the MusicVol value that SetVolume writes.
            MusicGroup.audioMixer.SetFloat("MusicVol", musicVolLog);


            //raise and lower the game if the focus changes
            if (UIManager.Instance.Focus == Focus.GAME)
            {
                // The high rate (30) makes game sounds drop out almost at once whenever UI focus
                // leaves the game.
                gameVol = Mathf.Lerp(gameVol, 1, Time.unscaledDeltaTime * 30);
            }
            else
            {
                gameVol = Mathf.Lerp(gameVol, 0, Time.unscaledDeltaTime * 30); ;
            }

            float gameVolLog = Mathf.Log10(gameVol) * 20;

            if (gameVol <= 0.01f)
            {
                gameVolLog = -80;
            }
            GameGroup.audioMixer.SetFloat("GameVol", gameVolLog);

            // The listener follows the camera's target first, then the active player, and falls
            // back to the world origin.
            if (WytchCamera.Instance != null && WytchCamera.Instance.characterToFollow != null)
            {
                AudioListenererObj.transform.position = WytchCamera.Instance.characterToFollow.position;
            }
            else if (Player.Instance != null && Player.Instance.gameObject.activeInHierarchy)
            {
                AudioListenererObj.transform.position = Player.Instance.transform.position;
            }
            else
            {
                AudioListenererObj.transform.position = Vector3.zero;
            }
        }

        /// <summary>
        /// Reused by GetComponents so each PostEvent call does not allocate a new list.
        /// </summary>
        static List<AudioSource> audListCachce { get; } = new List<AudioSource>(); //most this is cached as max allocs gets warning in unity 

        /// <summary>
        /// Filters the event through stop, repeat and cooldown checks, picks a clip and pitch, and
        /// plays it. It then posts AlsoPlay events one level deep.
        /// </summary>
        public static void PostEvent(WytchAudioEvent audEvent, GameObject obj, bool isTest = false, bool checkAlsoPlay = true)
        {
            // A stop event stops one looping source on obj, the last one GetComponents lists, and
            // plays nothing.
            if (audEvent.IsStopEvent)
            {
                AudioSource loopSrc = null;
                obj.GetComponents<AudioSource>(audListCachce);
                foreach (AudioSource src in audListCachce)
                {
                    if (src.loop)
                    {
                        loopSrc = src;
                    }
                }
                if (loopSrc != null)
                {
                    loopSrc.Stop();
                }

                return;//cant do anything more if theres no clip, and it doesnt have a custom event
            }

            // An event posted again with an identical timestamp is dropped, unless the target is
            // the local player's object.
            if (audEvent.LastPlayed == Time.realtimeSinceStartup)
            {
                bool ignoreBecauseIsOurPlayer = false;
                if (Player.Instance != null && obj == Player.Instance.gameObject)
                {
                    ignoreBecauseIsOurPlayer = true;
                }

                //fixes weirdness with multiple audio sources over network.
                if (!ignoreBecauseIsOurPlayer)
                {
                    return;
                }
            }

            // MinNextGlobal is a global cooldown in seconds. For example, with 0.5, LastPlayed
            // 10.0 and now 10.3, 10.0 > 9.8, so the event is skipped.
            if (audEvent.MinNextGlobal != 0 && audEvent.LastPlayed > Time.realtimeSinceStartup - audEvent.MinNextGlobal)
            {
                return;
            }

            AudioClip clip = audEvent.GetClipOrRandom();
            if (clip == null)
            {
                Debug.LogError("No Clip in AudioEvent: " + audEvent.name, audEvent);
                return;
            }

            float pitch = audEvent.Pitch;
            // PitchRandom holds a min/max offset added to the base pitch. A zero vector means a
            // fixed pitch.
            if (audEvent.PitchRandom != Vector2.zero)
            {
                pitch += UnityEngine.Random.Range(audEvent.PitchRandom.x, audEvent.PitchRandom.y);
            }

            audEvent.LastPlayed = Time.realtimeSinceStartup;
            audEvent.LastPlayedClip = clip;

            if (audEvent.Play2D)
            {
                //we need to swap appropriately in to and out so that audio isn't cut short on one play source.
                if (pitch != 1)
                {
                    WytchAudio.Instance.play2dSourcePitched.pitch = pitch;
                    WytchAudio.Instance.play2dSourcePitched.PlayOneShot(clip, audEvent.Volume);
                }
                else
                {
                    WytchAudio.Instance.play2dSource.PlayOneShot(clip, audEvent.Volume);
                }
            }
            else
            {
                AudioSource src = null;
                obj.GetComponents<AudioSource>(audListCachce);
                // A looping event reuses a looping source even if it is playing. A one-shot reuses
                // only an idle non-looping source. If several match, the last one wins, and if
                // none match a new source is added, so busy objects gain sources over time.
                foreach (AudioSource source in audListCachce)
                {
                    //if we find an appropriate source to use.
                    if(source.loop == audEvent.Loop)
                    {
                        if (audEvent.Loop || !source.isPlaying)
                        {
                            src = source;
                        }
                    }
                    
                }
                if (src == null)
                {
                    src = obj.AddComponent<AudioSource>();
                    src.loop = audEvent.Loop;
                }


                src.outputAudioMixerGroup = WytchAudio.Instance.GameGroup;
                src.spatialBlend = 1;
                src.pitch = pitch;
                src.rolloffMode = AudioRolloffMode.Linear;
                src.minDistance = 1;
                src.playOnAwake = false;

                // Maps the attenuation size to a linear-rolloff maximum distance. Any other value
                // leaves the source's existing maxDistance.
                if (audEvent.Attenuation == WytchAttenuation.Small) src.maxDistance = 10;
                else if (audEvent.Attenuation == WytchAttenuation.Medium) src.maxDistance = 25;
                else if (audEvent.Attenuation == WytchAttenuation.Large) src.maxDistance = 40;
                else if (audEvent.Attenuation == WytchAttenuation.Huge) src.maxDistance = 80;

                src.volume = audEvent.Volume;

                // Leaves a loop that is already playing this clip running. The settings above
                // still apply, but this return also skips AlsoPlay.
                if (audEvent.Loop && src.clip == clip && src.isPlaying) //let the loop trough
                {
                    return;
                }

                src.clip = clip;
                src.Play();
            }

            if (checkAlsoPlay && audEvent.AlsoPlay != null)
            {
                foreach (WytchAudioEvent ae in audEvent.AlsoPlay)
                {
                    // Passing false for checkAlsoPlay stops AlsoPlay from chaining beyond one
                    // level.
                    PostEvent(ae, obj, isTest, false);
                } 
            }
        }

        /// <summary>
        /// Looks the name up exactly, then with a leading "Play_" removed. On a miss it retries
        /// once, trimmed and lowercased, against the lowercase dictionary with a "play_" prefix.
        /// For example, "PLAY_Door " becomes "play_door", misses, then matches "door". Only a miss
        /// in the lowercase pass logs an error.
        /// </summary>
        public static void PostEvent(string eventID, GameObject obj, bool useLowerCaseDict = false)
        {
            Dictionary<string, WytchAudioEvent> checkDict = AudioEvents;
            if (useLowerCaseDict)
            {
                checkDict = AudioEventsLowerCase;
            }

            WytchAudioEvent audEvent = null;
            string event2 = "";
            string requiredPre = "Play_";
            if (useLowerCaseDict)
            {
                requiredPre = "play_";
                eventID = eventID.ToLower().Trim();
            }

            if (checkDict.ContainsKey(eventID))
            {
                audEvent = checkDict[eventID];
            }
            else if (eventID.StartsWith(requiredPre))
            {
                event2 = eventID.Replace(requiredPre, "");
                if (checkDict.ContainsKey(event2))
                {
                    audEvent = checkDict[event2];
                }
            }

            if (audEvent == null && !useLowerCaseDict)
            {
                PostEvent(eventID, obj, true);
                return;
            }

            if (audEvent == null)
            {
                Debug.LogError("Audio Event Not Found: " + eventID + " or " + event2);
                return;
            }

            PostEvent (audEvent, obj);
        }

        /// <summary>
        /// Uses the unpitched 2D source, so the clip plays at whatever pitch that source has,
        /// normally 1.
        /// </summary>
        public void Play2dClip(AudioClip clip, float volume = 1)
        {
            WytchAudio.Instance.play2dSource.PlayOneShot(clip, volume);
        }

        static float lastUINavSound;
        /// <summary>
        /// Rate-limits the UI navigation sound to one every 0.25 s of real time. Calls inside that
        /// window are dropped silently.
        /// </summary>
        public static void PlayUINavSound(GameObject obj)
        {
            if (lastUINavSound < Time.realtimeSinceStartup - 0.25f)
            {
                lastUINavSound = Time.realtimeSinceStartup;
                PostEvent("Play_sfx_ui_nav", obj);
            }
        }


        /// <summary>
        /// Preferences are on a 0–100 scale. Start calls this after Awake has set up the mixer
        /// groups.
        /// </summary>
        public void ApplyVolumePrefs()
        {
            SetVolume(VolumeType.All, PreferencesManager.Data.Volume);
            SetVolume(VolumeType.Music, PreferencesManager.Data.MusicVolume);
            SetVolume(VolumeType.SFX, PreferencesManager.Data.EffectsVolume);
        }

        /// <summary>
        /// Maps 0–100 to decibels on the matching exposed mixer parameter. For example, 50 gives
        /// Log10(0.5)·20 ≈ -6 dB, 100 gives 0 dB, and 0 gives -80 instead of -Infinity. Without an
        /// instance it does nothing.
        /// </summary>
        public static void SetVolume(VolumeType type, float volume)
        {
            if (WytchAudio.Instance == null)
            {
                return;
            }

            volume /= 100;
            float logV = Mathf.Log10(volume) * 20;

            if (volume == 0)
            {
                logV = -80;
            }

            if (type == VolumeType.All)
            {
                WytchAudio.Instance.MasterGroup.audioMixer.SetFloat("MasterVol", logV);
            }
            else if (type == VolumeType.Music)
            {
                WytchAudio.Instance.MusicGroup.audioMixer.SetFloat("MusicVol", logV);
            }
            else if (type == VolumeType.SFX)
            {
                WytchAudio.Instance.EffectsGroup.audioMixer.SetFloat("EffectsVol", logV);
            }
        }
    }
}
