/*
 * Drives the game-over screen's opening animation and a delayed input prompt. Awake records where
 * the prompt belongs, drops it 150 units below that spot, and starts tweens that fade both text
 * lines to dark red and slowly grow them. The tweens use SetUpdate(true), so they run on unscaled
 * time and ignore Time.timeScale. Update counts down from timeToShowInputPrompt using the base
 * class's deltaTime. When the countdown first reaches zero, the prompt slides back into place, and
 * from then on its background pulses in scale every frame.
 */
using UnityEngine;
using TMPro;
using Rewired;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Wytchwood.Extensions;

namespace Wytchwood
{
    public class GameOverScreen : TimeScaleIndependentUpdate
    {
        #region public var
        [Header("Animation")]

        public RectTransform bottomInputPrompt;
        public RectTransform promptBG;
        public float oscillateFrequency = 1.5f;
        public float maxOutlineScale = 1.1f;

        [Header("Text")]
        public GameObject TextTop;
        public GameObject TextBottom;

        /// <summary>
        /// Seconds before the prompt appears; it is copied into timer in Awake, so changing it
        /// after Awake has no effect.
        /// </summary>
        public float timeToShowInputPrompt;

        #endregion

        #region private var
        private float timer;
        private bool timerComplete;

        private Vector3 originalPromptPosition;
        #endregion

        #region Unity functions
        protected override void Awake()
        {
            base.Awake();

            // Cleared so the base class's pause handling does not hold this screen still.
            pauseWhenGameIsPaused = false;

            timer = timeToShowInputPrompt;

            // The world position is captured before the 150-unit local offset is applied.
            // ShowInputPrompt tweens back to this value, so swapping these two lines would leave
            // the prompt stuck below its place.
            originalPromptPosition = bottomInputPrompt.transform.position;
            bottomInputPrompt.transform.localPosition = bottomInputPrompt.transform.localPosition - new Vector3(0, 150, 0);

            UnityEngine.UI.Text topText = TextTop.GetComponent<UnityEngine.UI.Text>();
            UnityEngine.UI.Text bottomText = TextBottom.GetComponent<UnityEngine.UI.Text>();

            //Text fade to red on open
            float colorSpeed = 4; //Colour transition
            // Both lines tween to (0.75, 0, 0) over 4 seconds; the top starts after 1 second and
            // the bottom after 1.5 seconds.
            DOTween.To(() => topText.color, x => topText.color = x, new Color(0.75f, 0, 0, 1), colorSpeed).SetDelay(1).SetUpdate(true);
            DOTween.To(() => bottomText.color, x => bottomText.color = x, new Color(0.75f, 0, 0, 1), colorSpeed).SetDelay(1.5f).SetUpdate(true);

            //Scale text on open
            float scaleSpeed = 30; //Scaling power

            topText.rectTransform.DOScale(1.25f, scaleSpeed).SetUpdate(true);
            // Both scale to 1.25 over 30 seconds; only the bottom text's tween calls
            // OnGameOverAnimationComplete when it ends.
            bottomText.rectTransform.DOScale(1.25f, scaleSpeed).OnComplete(OnGameOverAnimationComplete).SetUpdate(true);
        }

        protected override void Update()
        {
            base.Update();

            timer -= deltaTime;

            // timerComplete makes ShowInputPrompt run once, even though timer keeps falling below
            // zero on later frames.
            if (timer <= 0 && !timerComplete)
            {
                timerComplete = true;

                ShowInputPrompt();
            }

            // After the short delay all activated input prompts will start scaling up and down to get the players attention
            if (timerComplete)
            {
                UpdateInputPrompt();
            }
        }
        #endregion

        #region public funcs

        private void UpdateInputPrompt()
        {
            // The MathE.Oscillate result, given 0.9, maxOutlineScale and oscillateFrequency, is
            // applied to x and y. Converting the Vector2 to a Vector3 sets z to 0.
            float value = MathE.Oscillate(0.9f, maxOutlineScale, oscillateFrequency);
            promptBG.localScale = new Vector2(value, value);
        }

        private void ShowInputPrompt()
        {
            // Slides the prompt over 3 seconds of unscaled time back to the position recorded in
            // Awake.
            DOTween.To(() => bottomInputPrompt.position, x => bottomInputPrompt.position = x, originalPromptPosition, 3f).SetUpdate(true);
        }

        #endregion

        #region Private functions

        public void OnGameOverAnimationComplete()
        {
        }

        #endregion
    }
}
