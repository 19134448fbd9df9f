/*
 * Shows in-game console messages one at a time, with timed messages waiting in a first-in,
 * first-out queue and infinite messages appearing at once and staying up. AddConsoleMessage drops
 * text that is already displayed, then either clones the template straight away or queues the
 * message behind the one on screen. Each timed message runs a whole-text fade or a per-character
 * colour tween, and the end of that animation calls ConsoleMessageFinishedCallback, which destroys
 * the message and starts the next queued one. A scene change kills the running tweens, destroys
 * the spawned messages and moves the queue on.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Rewired;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using CharTween;

namespace Wytchwood
{
    public class GameConsole : TimeScaleIndependentUpdate
    {
        #region Public variables

        /// <summary>
        /// Cloned for every message; its parent holds all message instances and is the set searched
        /// for duplicates.
        /// </summary>
        public TextMeshProUGUI ConsoleMessageTemplate;

        public TMP_SpriteAsset xbox360SpriteAsset;
        public TMP_SpriteAsset xboxOneSpriteAsset;

        #endregion

        #region Private variables

        /// <summary>
        /// Timed messages waiting until the current one finishes; infinite messages never enter
        /// this queue.
        /// </summary>
        private Queue<ConsoleMessage> consoleMessages;
        /// <summary>
        /// The timed message on screen, or null when none is; infinite messages are never stored
        /// here.
        /// </summary>
        private GameObject currentConsoleMessage;
        /// <summary>
        /// Only Default messages set this, so after a recipe message it can still hold an older
        /// sequence.
        /// </summary>
        private Sequence currentSequence;

        private bool paused;

        #endregion

        #region Unity functions

        protected override void Awake()
        {
            consoleMessages = new Queue<ConsoleMessage>();

            Engine.Instance.Event_ChangeScenes.AddListener(OnEvent_ChangedScenes);
        }

        #endregion

        #region Public functions

        public void Pause()
        {
            paused = true;
        }

        public void Resume()
        {
            paused = false;
        }

        #endregion

        #region Private functions

        private void OnEvent_ChangedScenes()
        {
            Transform parent = ConsoleMessageTemplate.transform.parent;

            // Killing the sequence and character tweens first stops their completion callbacks
            // from firing later and dequeuing a second message alongside the one started below.
            if (currentConsoleMessage != null)
            {
                currentSequence.Kill();
                DOTween.Kill(currentConsoleMessage.GetComponent<TextMeshProUGUI>().GetCharTweener());
            }

            // Walks backwards so destroying children doesn't shift the indices still to visit, and
            // stops before index 0 so that child survives.
            for (int i = parent.childCount - 1; i > 0; i--)
            {
                Destroy(parent.GetChild(i).gameObject);
            }

            // Clears the current reference and, if messages are queued, shows the next one, so
            // queued messages outlive the scene change.
            ConsoleMessageFinishedCallback();
        }

        /// <summary>
        /// Returns the instance only for infinite messages; queued, shown or rejected timed
        /// messages all return null.
        /// </summary>
        public GameObject AddConsoleMessage(string message, ConsoleMessageType messageType, ConsoleMessageTime messageTime = ConsoleMessageTime.Default)
        {
            if (CheckForDuplicateConsoleMessage(message))
            {
                Debug.LogWarning("Tried to add duplicate in-game console message");

                return null;
            }

            Debug.Log("Console: " + message);

            // Infinite messages skip the queue and get no animation, so they stay until the next
            // scene change destroys them.
            if (messageTime == ConsoleMessageTime.Infinite)
            {
                GameObject instance = Instantiate(ConsoleMessageTemplate.gameObject, ConsoleMessageTemplate.transform.parent);
                TextMeshProUGUI text = instance.GetComponent<TextMeshProUGUI>();
                text.text = message;

                instance.gameObject.SetActive(true);

                return instance;
            }

            // Stays 0 for any message time not matched by the switch.
            float lifetime = 0;

            switch (messageTime)
            {
                case ConsoleMessageTime.Default: lifetime = Engine.Instance.UISettings.DefaultConsoleMessageLifetime; break;
                case ConsoleMessageTime.Short: lifetime = Engine.Instance.UISettings.ShortConsoleMessageLifetime; break;
                case ConsoleMessageTime.Long: lifetime = Engine.Instance.UISettings.LongConsoleMessageLifetime; break;
            }

            // A message is shown at once only when nothing is on screen and nothing is waiting,
            // which keeps queue order.
            if (consoleMessages.Count == 0 && currentConsoleMessage == null)
            {
                CreateConsoleMessage(message, lifetime, messageType);
            }
            else
            {
                consoleMessages.Enqueue(new ConsoleMessage(message, lifetime, messageType));
            }

            return null;
        }

        private void CreateConsoleMessage(string message, float lifetime, ConsoleMessageType messageType)
        {
            GameObject instance = Instantiate(ConsoleMessageTemplate.gameObject, ConsoleMessageTemplate.transform.parent);
            TextMeshProUGUI text = instance.GetComponent<TextMeshProUGUI>();
            text.text = message;

            // Set explicitly because the clone copies the template's size; both recipe types
            // override it to 45.
            text.fontSize = Engine.Instance.UISettings.DefaultConsoleFontSize;

            instance.gameObject.SetActive(true);

            currentConsoleMessage = instance;

            switch (messageType)
            {
                case ConsoleMessageType.Default:
                    {
                        text.alpha = 0;

                        // With lifetime 4 the text fades in over 1s, holds for 2s through the
                        // delay, fades out over 1s, then the callback runs. SetUpdate(true) runs
                        // it on unscaled time, so it still plays while time scale is 0.
                        Sequence sequence = currentSequence = DOTween.Sequence();
                        sequence.Append(text.DOFade(1, lifetime / 4f));
                        sequence.Append(text.DOFade(0, lifetime / 4f).SetDelay(lifetime / 2f));
                        sequence.AppendCallback(ConsoleMessageFinishedCallback);
                        sequence.SetUpdate(true);
                        sequence.Play();
                        break;
                    }
                case ConsoleMessageType.LearnedRecipe:
                    {
                        text.fontSize = 45;
                        WytchAudio.PostEvent("Play_sfx_player_laugh_short", gameObject, false);

                        StartLearnedRecipeEffect(text, lifetime, false);
                        break;
                    }
                case ConsoleMessageType.LearnedSpecialRecipe:
                    {
                        text.fontSize = 45;

                        // UIParticleManager only exists in game, not during menus like the end game credits
                        if (UIManager.Instance.Focus == Focus.GAME) UIParticleEffects.Instance.PlayEffect("RecipeLearned");

                        WytchAudio.PostEvent("Play_sfx_ui_quest_added", gameObject, false);

                        StartLearnedRecipeEffect(text, lifetime, true);
                        break;
                    }
            }
        }

        /// <summary>
        /// Hides every character, then staggers each one's tween by delayTime times its index, so
        /// the reveal sweeps across the text over roughly a quarter of the lifetime. For example,
        /// 40 characters with lifetime 4 give delayTime 0.025, so the last character starts at
        /// 0.975s and ends at 1.975s. Fixed index ranges are tinted cyan or yellow, and the rest
        /// fade back in to their own colour. These tweens use scaled time, unlike the Default
        /// sequence. With no characters no tween is made, so no completion callback is scheduled.
        /// </summary>
        private void StartLearnedRecipeEffect(TMP_Text text, float lifetime, bool special)
        {
            CharTweener tweener = text.GetCharTweener();

            for (int i = 0; i < tweener.CharacterCount; i++)
            {
                tweener.SetAlpha(i, 0f);
            }

            float delayTime = (lifetime / 4f) / tweener.CharacterCount;

            for (int i = 0; i < tweener.CharacterCount; i++)
            {
                // Special effects
                if (special)
                {
                    // End
                    if (i >= tweener.CharacterCount - 1)
                    {
                        // Only the last character's tween chains into the fade-out stage.
                        tweener.DOColor(i, new Color32(244, 235, 63, 255), lifetime / 4f).SetDelay(delayTime * i).SetUpdate(false).OnComplete(() => EndLearnedRecipeEffect(text, lifetime));
                    }
                    // New recipe
                    else if (i > 3 && i < 9)
                    {
                        tweener.DOColor(i, new Color32(66, 242, 255, 255), lifetime / 4f).SetDelay(delayTime * i).SetUpdate(false);
                    }
                    // Recipe name
                    else if (i > 18)
                    {
                        tweener.DOColor(i, new Color32(244, 235, 63, 255), lifetime / 4f).SetDelay(delayTime * i).SetUpdate(false);
                    }
                    else
                    {
                        tweener.DOFade(i, 1, lifetime / 4f).SetDelay(delayTime * i).SetUpdate(false);
                    }
                }
                else
                {
                    // End
                    if (i >= tweener.CharacterCount - 1)
                    {
                        tweener.DOColor(i, new Color32(244, 235, 63, 255), lifetime / 4f).SetDelay(delayTime * i).SetUpdate(false).OnComplete(() => EndLearnedRecipeEffect(text, lifetime));
                    }
                    // New recipe
                    else if (i > 7 && i < 14)
                    {
                        tweener.DOColor(i, new Color32(66, 242, 255, 255), lifetime / 4f).SetDelay(delayTime * i).SetUpdate(false);
                    }
                    // Recipe name
                    else if (i > 18)
                    {
                        tweener.DOColor(i, new Color32(244, 235, 63, 255), lifetime / 4f).SetDelay(delayTime * i).SetUpdate(false);
                    }
                    else
                    {
                        tweener.DOFade(i, 1, lifetime / 4f).SetDelay(delayTime * i).SetUpdate(false);
                    }
                }
            }
        }

        /// <summary>
        /// Every character fades out together after the same single delayTime, not one scaled by
        /// index, and the last character's completion hands over to ConsoleMessageFinishedCallback.
        /// </summary>
        private void EndLearnedRecipeEffect(TMP_Text text, float lifetime)
        {
            CharTweener tweener = text.GetCharTweener();

            float delayTime = (lifetime / 4f) / tweener.CharacterCount;

            for (int i = 0; i < tweener.CharacterCount; i++)
            {
                if (i >= tweener.CharacterCount - 1)
                {
                    tweener.DOFade(i, 0, lifetime / 4f).SetDelay(delayTime).SetUpdate(false).OnComplete(ConsoleMessageFinishedCallback);
                }
                else
                {
                    tweener.DOFade(i, 0, lifetime / 4f).SetDelay(delayTime).SetUpdate(false);
                }
            }
        }

        /// <summary>
        /// Compares against every child of the template's parent, including the template and any
        /// infinite messages; text still waiting in the queue is not compared.
        /// </summary>
        private bool CheckForDuplicateConsoleMessage(string message)
        {
            foreach (Transform child in ConsoleMessageTemplate.transform.parent)
            {
                TextMeshProUGUI text = child.GetComponent<TextMeshProUGUI>();

                if (text.text == message)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reached from the Default sequence, from the end of the recipe fade-out and from a scene
        /// change.
        /// </summary>
        public void ConsoleMessageFinishedCallback()
        {
            Destroy(currentConsoleMessage);

            currentConsoleMessage = null;

            if (consoleMessages.Count > 0)
            {
                ConsoleMessage data = consoleMessages.Dequeue();

                CreateConsoleMessage(data.Message, data.Lifetime, data.MessageType);
            }
        }

        public void UpdateInputPromptSpriteAsset(int controllerType)
        {

        }

        #endregion
    }
}
