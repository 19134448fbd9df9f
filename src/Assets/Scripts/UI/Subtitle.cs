/*
 * Types a subtitle one character at a time on unscaled time, spreading the given duration evenly
 * over the characters and correcting each wait against a running timer.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

namespace Wytchwood
{
    public class Subtitle : TimeScaleIndependentUpdate
    {
        /// <summary>
        /// Taken off the duration before it is split, so typing ends 0.5 s early.
        /// </summary>
        private const float LostTimeFactor = 0.5f;
        
        [SerializeField]
        private TextMeshProUGUI subtitleText;
        
        private ContentSizeFitter contentSizeFitter;

        private float timer;

        protected override void Awake()
        {
            base.Awake();
            contentSizeFitter = GetComponent<ContentSizeFitter>();
        }

        protected override void Update()
        {
            base.Update();
            // Counts unscaled seconds since Initialize reset it to zero, which the typing
            // coroutine uses to correct its waits.
            timer += Time.unscaledDeltaTime;
        }

        public void Initialize(string text, float duration)
        {
            timer = 0;
            subtitleText.text = "";

            duration -= LostTimeFactor;
            
            // For example, 3.5 s and 6 characters give 3.0 / 6 = 0.5 s per character.
            float durationPerChar = duration / text.Length;
            StartCoroutine(TypeTextLetterByLetter(text, durationPerChar));

            contentSizeFitter.SetLayoutVertical();
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }

        // Prints each letter with equal delays
        private IEnumerator TypeTextLetterByLetter(string text, float duration)
        {
            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                subtitleText.text += chars[i];
                // Waits until character i's scheduled time, (i + 1) times the step, minus the time
                // already elapsed, so delays in earlier waits do not build up.
                float trueTime = (i + 1) * duration - timer;
                yield return new WaitForSecondsRealtime(trueTime);
            }
        }
    }
}
