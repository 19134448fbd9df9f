/*
 * Defines a serializable quest event record whose fields are filled in the inspector and which is
 * fired through DoEvent. DoEvent first gates on CanDoEvent, which checks objective states and an
 * optional UnityEvent condition. It then either queues the event in Engine.Instance.DelayedEvents
 * with a due time, or applies its effects at once. When replayed from a save, only quest and
 * objective state are applied; dialogs, audio, console text, method calls and scene transitions
 * run only for live events.
 */
using UnityEngine;
using MBEvents;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

namespace Wytchwood
{

    [Serializable]
    public class WytchEvent
    {
        public List<WytchQuestObjective> OnlyIfComplete;
        public List<WytchQuestObjective> OnlyIfNotCompleted;
        public UnityEvent OnlyIfMethod;
        /// <summary>
        /// Shared by every WytchEvent. It means something only during CanDoEvent's synchronous
        /// invoke of OnlyIfMethod, where OnlyIf_ listeners can clear it.
        /// </summary>
        public static bool OnlyIfMethod_CanDo = false;

        public float Delay;

        /// <summary>
        /// The Time.time at which a queued event becomes due, set by DoEvent when it defers.
        /// </summary>
        public float DelayTime { get; set; }

        public WytchDialog StartDialog;
        public WytchStorybook StartStorybookSequence;
        
        public WytchQuest AddQuest;
        public WytchQuestObjective CompleteObjective;

        public string DoTransition;

        [TextArea]
        public string ConsoleMessage;
        [TextArea]
        public string ConsoleMessageMouse;

        /// <summary>
        /// If any objective here is complete, the console message is not shown; completing any of
        /// them later deletes the message.
        /// </summary>
        public List<WytchQuestObjective> ConsoleTextRemoveOnAnyObjectivesComplete;

        public string AudioEvent;

        public UnityEvent CallMethod;

        /// <summary>
        /// Only the most recent console message object is kept, so a later DoEvent replaces the
        /// reference.
        /// </summary>
        GameObject lastConsoleMessage = null;

        /// <summary>
        /// Every non-null objective in OnlyIfComplete must be complete. At least one non-null
        /// objective in OnlyIfNotCompleted must still be open: for example, [A done, B open] passes
        /// and [A done] fails. An empty list passes.
        /// </summary>
        public bool CanDoEvent()
        {
            foreach(var o in OnlyIfComplete)
            {
                if(o && o.GameSet_Completed == false)
                {
                    return false;
                }
            }

            bool atLeastOneNonCompleted = false;
            foreach(var o in OnlyIfNotCompleted)
            {
                if(o && o.GameSet_Completed == false)
                {
                    atLeastOneNonCompleted = true;
                }
            }

            if(atLeastOneNonCompleted == false && OnlyIfNotCompleted.Count > 0)
            {
                return false;
            }

            if(OnlyIfMethod != null)
            {
                // Reset to true first, because listeners can only veto by clearing it. With no
                // listeners the check passes.
                OnlyIfMethod_CanDo = true;
                OnlyIfMethod.Invoke();
                if(OnlyIfMethod_CanDo == false)
                {
                    return false;
                }
            }

            return true;
        }

        void RemoveConsoleMessage()
        {
            if(lastConsoleMessage != null)
            {
                GameObject.Destroy(lastConsoleMessage);
            }

            foreach(var o in ConsoleTextRemoveOnAnyObjectivesComplete)
            {
                o.Event_OnComplete.RemoveListener(RemoveConsoleMessage);
            }
        }

        /// <summary>
        /// Returns false only when the conditions fail. A deferred event also returns true, with
        /// its effects still pending.
        /// </summary>
        public bool DoEvent(bool FromSave = false, bool IgnoreDelay = false, float manualDelay = 0)
        {
            if (!CanDoEvent())
            {
                return false;
            }

            // The delays add up: Delay 2 plus manualDelay 0.5 at Time.time 10 gives a DelayTime of
            // 12.5. Any nonzero total, including a negative one, defers the event.
            float thisDelay = Delay + manualDelay;

            if (!IgnoreDelay && thisDelay != 0 && !FromSave)
            {
                this.DelayTime = Time.time + thisDelay;
                // Conditions were checked now, before queuing. Nothing below runs on this call.
                Engine.Instance.DelayedEvents.Add(this);
                return true;
            }


            if(AddQuest != null)
            {
                AddQuest.SetAdded(FromSave);
            }

            if(CompleteObjective != null)
            {
                // An objective that is already complete is not completed again.
                if(CompleteObjective.GameSet_Completed == false)
                {
                    CompleteObjective.SetComplete(FromSave);
                }

            }

            // Save replay stops here, so state restored from a save does not replay dialogs,
            // sounds, messages or transitions.
            if (FromSave == false)
            {          
                CallMethod?.Invoke();
                if(string.IsNullOrWhiteSpace(AudioEvent) == false)
                {
                    WytchAudio.PostEvent(AudioEvent, WytchAudio.Instance.gameObject);
                }
                if (StartStorybookSequence)
                {
                    UIStorybook.Instance.StartStorybookSequence(StartStorybookSequence);
                }
                // A storybook sequence takes priority, and the dialog is skipped whenever one is
                // set.
                if (StartDialog != null && StartStorybookSequence == null)
                {
                    // Replaces the running dialog when one already has focus, and otherwise opens
                    // a new one.
                    if(UIManager.Instance.Focus == Focus.DIALOG)
                    {
                        UIDialog.Instance.NewDialogue(StartDialog);
                    }
                    else
                    {
                        UIDialog.Instance.StartDialog(StartDialog);
                    }

                    PlayerCharacter.Instance.CancelMovement();
                }

                if (string.IsNullOrWhiteSpace(ConsoleMessage) == false)
                {
                    string cm = ConsoleMessage;

                    // The mouse variant is used only when it is filled in and the current input
                    // mode is keyboard and mouse.
                    if(string.IsNullOrWhiteSpace(ConsoleMessageMouse) == false && PlayerInput.CurrentInputMode == InputMode.KeyboardMouse)
                    {
                        cm = ConsoleMessageMouse;
                    }
                    
                    if (ConsoleTextRemoveOnAnyObjectivesComplete.Count == 0)
                    { 
                        UIGame.AddConsoleMessage(cm, "");
                    }
                    else
                    {
                        bool consoleCanDisplay = true;
                        foreach(var o in ConsoleTextRemoveOnAnyObjectivesComplete)
                        {
                            if(o.GameSet_Completed)
                            {
                                consoleCanDisplay = false;
                            }
                        }

                        // Each objective in the list gets the same listener, so completing any one
                        // of them destroys the message. RemoveConsoleMessage then unhooks it from
                        // all of them, so it runs once.
                        if(consoleCanDisplay)
                        {
                            lastConsoleMessage = UIGame.AddConsoleMessageGetObj(cm);
                            foreach (var o in ConsoleTextRemoveOnAnyObjectivesComplete)
                            {
                                o.Event_OnComplete.AddListener(RemoveConsoleMessage);
                            }
                        }
                    }
                    
                }

                if (string.IsNullOrEmpty(this.DoTransition) == false)
                {
                    Debug.Log("Do transition");
                    // Input is blocked before the scene change. DoTransition serves as both the
                    // scene name and the entrance name.
                    Engine.Instance.Event_BlockInput.Run();
                    Engine.Instance.Event_ChangeScenes.Run(DoTransition, DoTransition);
                }
            }

            return true;
        }
    }
}
