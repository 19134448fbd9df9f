/*
 * Plays a one-shot "quest added" banner. On Awake both texts are made transparent. The status line
 * then fades in, the title fades in one character at a time, both stay on screen, then both fade
 * out and the object destroys itself. Each step starts the next from a DOTween completion
 * callback, so the order is fixed: ShowStatus, ShowTitle, HideAll with HideTitle, then
 * EndAnimation. UIGame's IsPlayingNewQuestAnimation flag is set true before the first tween and
 * cleared only in EndAnimation, so it covers the whole sequence.
 */
namespace Wytchwood
{
    using DG.Tweening;
    using TMPro;
    using UnityEngine;

    public class QuestUpdate : MonoBehaviour
    {
        /// <summary>
        /// Seconds each fade takes, used for the status line and for every title character, both in
        /// and out.
        /// </summary>
        private static float alphaTime = 2.0f;
        private static float initialDelay = 1.0f;
        private static float titleDelay = 1.5f;
        /// <summary>
        /// Extra start delay per title character index. With 10 characters the last one starts 9 ×
        /// 0.125 = 1.125 s after the first and finishes 3.125 s after ShowTitle begins.
        /// </summary>
        private static float characterDelay = 0.125f;
        /// <summary>
        /// Wait before the fade-out begins, counted from when the last title character finishes
        /// fading in.
        /// </summary>
        private static float onScreenDelay = 4.0f;
        private static float soundDelay = 0.05f;

        public TextMeshProUGUI Status;
        public TextMeshProUGUI Title;

        public int RolloverCharacterSpread = 10;
        private Color targetColor;

        private void Awake()
        {
            // The Status colour set in the editor becomes the fade target for both texts, so the
            // title ends in the status colour rather than its own.
            this.targetColor = this.Status.color;
            this.Status.color = Color.clear;
            this.Title.color = Color.clear;
            this.StartAnimation();
        }

        private void StartAnimation()
        {
            // Set a gobal state so that the hud can know the animation is playing
            UIGame.Instance.IsPlayingNewQuestAnimation = true;
            this.ShowStatus();
        }

        private void ShowStatus()
        {
            // Fades the status from clear to the target over 2 s after a 1 s delay.
            // SetUpdate(false) keeps it on scaled time, and its completion starts the title.
            DOTween.To(
                () => this.Status.color,
                            x => this.Status.color = x,
            this.targetColor,
            alphaTime)
                .SetDelay(initialDelay)
                .SetUpdate(false)
                .OnComplete(this.ShowTitle);
        }

        private void ShowTitle()
        {
            DOVirtual.DelayedCall(soundDelay, () =>
            WytchAudio.PostEvent("Play_sfx_ui_quest_added", UIManager.Instance.gameObject));

            var tweener = Title.GetCharTweener();

            // Set the color of all characters to clear, initially.
            for (int i = 0; i < tweener.CharacterCount; ++i)
            {
                // Each character starts clear so that its own tween fades it in from invisible.
                tweener.SetColor(i, Color.clear);
            }

            // If the final character, add an OnComplete callback
            for (int i = 0; i < tweener.CharacterCount; ++i)
            {
                // HideAll is reached only through the last character's tween, so the sequence
                // depends on Title having at least one character.
                if (i >= tweener.CharacterCount - 1)
                {
                    tweener.DOColor(i, this.targetColor, alphaTime).SetDelay(characterDelay * i).OnComplete(this.HideAll);
                }
                else
                {
                    tweener.DOColor(i, this.targetColor, alphaTime).SetDelay(characterDelay * i);
                }
            }
        }

        private void HideAll()
        {
            // The status fade-out and the title fade-out share onScreenDelay and alphaTime, so
            // they start and end together.
            DOTween.To(
            () => this.Status.color,
                        x => this.Status.color = x,
            Color.clear,
            alphaTime)
                .SetDelay(onScreenDelay)
                .SetUpdate(false);

            this.HideTitle();
        }

        private void HideTitle()
        {
            var tweener = Title.GetCharTweener();

            for (int i = 0; i < tweener.CharacterCount; ++i)
            {
                if (i >= tweener.CharacterCount - 1)
                {
                    // All title characters fade out at the same time, with no per-index delay.
                    // Only the last one carries the callback that ends the animation.
                    tweener.DOColor(i, Color.clear, alphaTime).SetDelay(onScreenDelay).OnComplete(EndAnimation);
                }
                else
                {
                    tweener.DOColor(i, Color.clear, alphaTime).SetDelay(onScreenDelay);
                }
            }
        }

        private void EndAnimation()
        {
            // Set a gobal state so that the hud can know the animation is over
            UIGame.Instance.IsPlayingNewQuestAnimation = false;
            // Removes the whole banner object once the HUD flag has been cleared.
            Destroy(this.gameObject);
        }
    }
}
