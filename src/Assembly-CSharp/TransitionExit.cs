/*
 * Scene exit that the player must hold interact on to confirm. The two Interact methods act in a
 * fixed order: Interact(GameObject, ...) calls Interact(), which adds the frame's delta time to
 * confirmTimerValue and records the frame time. Update drains the value on frames without input,
 * so letting go makes the on-screen timer run back down. Once the held time reaches the UI setting
 * InteractTimerTime, input is disabled, movement is stalled, a sound plays, and after 0.5 s the
 * hub-exit, input-block and scene-change events run, unless usedTriggerEnter was set in the
 * meantime. In touch or mouse mode the hold is skipped and the exit succeeds on the first call.
 */
using DG.Tweening;
using UnityEngine;

namespace Wytchwood
{
    public class TransitionExit : Interactable
    {
        public string SceneName;

        public string EntranceName;

        /// <summary>
        /// Prefab copied in Awake; with none assigned, timerInstance stays null, and button or pad
        /// input can then never confirm the exit.
        /// </summary>
        public InteractTimer interactTimerResource;

        public InteractTimer timerInstance;

        /// <summary>
        /// Seconds of interact held so far; it rises in Interact(), falls in Update, and is never
        /// below 0.
        /// </summary>
        float confirmTimerValue;

        /// <summary>
        /// Set to Time.time on each frame Interact() runs, so Update can tell whether input arrived
        /// this frame.
        /// </summary>
        float lastInputTime;
        float prevTimerValue;
        bool interactedWith;
        /// <summary>
        /// When this becomes true during the 0.5 s delay, the delayed callback skips the scene
        /// change and resets it to false instead.
        /// </summary>
        public bool usedTriggerEnter;

        void Awake()
        {
            if (interactTimerResource != null)
            {
                // The copy starts hidden, is parented under the UI game layer's "timers" child at
                // unit scale, and follows this exit.
                timerInstance = Instantiate(interactTimerResource);
                timerInstance.gameObject.SetActive(false);
                timerInstance.transform.SetParent(MBEvents.MonoBehaviourSingleton<UIManager>.Instance.GameLayer.transform.Find("timers"));
                timerInstance.transform.localScale = Vector3.one;
                timerInstance.SetTarget(gameObject);
            }
        }

        void Start()
        {
            usedTriggerEnter = false;
        }

        void Update()
        {
            if (timerInstance == null)
            {
                return;
            }

            // Interact() stores Time.time, so the two values match on frames with input; this
            // makes the timer drain only on frames without input, and only while the timer object
            // is shown.
            if (timerInstance.gameObject.activeInHierarchy && Time.time != lastInputTime)
            {
                confirmTimerValue -= Time.deltaTime;
                // The clamp stops the value at 0 instead of letting it go negative.
                confirmTimerValue = Mathf.Clamp(confirmTimerValue, 0f, float.MaxValue);

                // Progress is the curve sampled at the held fraction; for example, 0.3 s held with
                // InteractTimerTime 1.2 samples the curve at 0.25.
                timerInstance.SetProgress(MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.InteractTimerCurve.Evaluate(confirmTimerValue / MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.InteractTimerTime));
                // Reaching 0 cancels the timer display, and the progress is redrawn at the curve's
                // zero point.
                if (confirmTimerValue == 0)
                {
                    timerInstance.OnTimerCancel();

                    confirmTimerValue = 0;
                    timerInstance.SetProgress(MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.InteractTimerCurve.Evaluate(confirmTimerValue / MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.InteractTimerTime));
                }
            }
        }

        public bool Interact()
        {
            // Touch and mouse input confirm at once, with no hold needed.
            if (InputExtensions.IsTouchOrMouse(PlayerInput.CurrentInputMode))
            {
                MBEvents.MonoBehaviourSingleton<Engine>.Instance.DisableInput();
                return true;
            }

            if (timerInstance == null)
            {
                return false;
            }

            // Each call adds one frame's time; at 60 fps with InteractTimerTime 1, about 60
            // consecutive calls are needed to confirm.
            confirmTimerValue += Time.deltaTime;

            timerInstance.SetProgress(MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.InteractTimerCurve.Evaluate(confirmTimerValue / MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.InteractTimerTime));
            lastInputTime = Time.time;

            if (confirmTimerValue > 0 && !interactTimerResource.gameObject.activeInHierarchy)
            {
                timerInstance.OnTimerStart();
            }

            // The exit confirms once the held time reaches the configured time, ends the timer,
            // and disables input.
            if (confirmTimerValue >= MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.InteractTimerTime)
            {
                timerInstance.OnTimerEnd();
                MBEvents.MonoBehaviourSingleton<Engine>.Instance.DisableInput();
                return true;
            }

            return false;
        }

        public override bool CanInteract(GameObject otherGameObject)
        {
            Character c;

            // Only objects that have a Character component can use the exit, on top of the base
            // checks.
            return base.CanInteract(otherGameObject) && otherGameObject.TryGetComponent<Character>(out c);
        }

        public override bool Interact(GameObject otherGameObject, params object[] properties)
        {
            if (Interact())
            {
                // Set straight away so the exit can't fire again during the 0.5 s delay.
                DisableInteraction = true;
                // The 0.6 s stall lasts longer than the 0.5 s delay, so the player cannot walk
                // away before the scene change fires.
                PlayerCharacter.Instance.StallMovementUntil = Time.time + 0.6f;

                TransitionSound sound = GetComponent<TransitionSound>();
                if (sound != null)
                {
                    sound.PlayTransitionSound();
                }

                DOVirtual.DelayedCall(0.5f, () =>
                {
                    if (!usedTriggerEnter)
                    {
                        MBEvents.MonoBehaviourSingleton<Engine>.Instance.Event_ExitHub.Run();
                        MBEvents.MonoBehaviourSingleton<Engine>.Instance.Event_BlockInput.Run();
                        // The scene change is given this exit's SceneName and EntranceName.
                        MBEvents.MonoBehaviourSingleton<Engine>.Instance.Event_ChangeScenes.Run(SceneName, EntranceName, true);
                    }
                    else
                    {
                        usedTriggerEnter = false;
                    }     
                });

                return true;
            }
            else
            {
                return false;
            }
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawIcon(transform.position + (Vector3.up * 1f), "transition_exit");
        }
    }
}
