/*
 * Plays an end-of-game success screen that pauses the engine while this component keeps running on
 * its own clock. Awake starts DOTween tweens that ignore Unity's time scale: the two text objects
 * fade to dark red and slowly grow, and the input prompt is hidden 150 units lower. Update counts
 * down timeToShowInputPrompt once, then slides the prompt back to its starting position and pulses
 * its background every frame after that.
 */
using MBEvents;
using UnityEngine;
using DG.Tweening;
using Wytchwood.Extensions;
using UnityEngine.UI;

namespace Wytchwood
{
    public class SuccessScreen : TimeScaleIndependentUpdate
    {
		public RectTransform bottomInputPrompt;
		public float oscillateFrequency = 1.5f;
		public float maxOutlineScale = 1.1f;
		public RectTransform promptBG;
		/// <summary>
		/// World position saved in Awake before the prompt is moved down, so ShowInputPrompt can
		/// tween it back to where it started.
		/// </summary>
		private Vector3 originalPromptPosition;
		public GameObject TextTop;
		public GameObject TextBottom;


		public float timeToShowInputPrompt;
		private float timer;

		private bool timerComplete;

		protected override void Awake()
		{
			base.Awake();
			Engine.Instance.Pause(true, true);
			// Cleared right after pausing so this screen's own Update keeps running while the game
			// is paused.
			pauseWhenGameIsPaused = false;
			timer = timeToShowInputPrompt;
			originalPromptPosition = bottomInputPrompt.transform.position;
			bottomInputPrompt.transform.localPosition -= new Vector3(0, 150, 0);

			Text topText = TextTop.GetComponent<Text>();
			Text bottomText = TextBottom.GetComponent<Text>();
			
			Color targetColor = new Color(.75f, 0, 0);
			// SetUpdate(true) runs the tween on unscaled time, so it still plays while the engine
			// is paused. The bottom line starts 0.5 seconds after the top one.
			DOTween.To(() => topText.color, x => topText.color = x, targetColor, 4).SetDelay(1.00f).SetUpdate(true);
			DOTween.To(() => bottomText.color, x => bottomText.color = x, targetColor, 4).SetDelay(1.5f).SetUpdate(true);
			TextTop.GetComponent<RectTransform>().DOScale(1.25f, 30).SetUpdate(true);
			TextBottom.GetComponent<RectTransform>().DOScale(1.25f, 30).OnComplete(OnGameOverAnimationComplete).SetUpdate(true);
		}

		protected override void Update()
		{
			base.Update();
			// If timeToShowInputPrompt is zero or negative, the prompt is shown on the first
			// Update.
			timer -= deltaTime;
			// timerComplete makes the slide tween start only once, although the timer keeps going
			// below zero.
			if (timer <= 0 && !timerComplete)
			{
				timerComplete = true;
				ShowInputPrompt();
			}

			if (timerComplete)
			{
				UpdateInputPrompt();
			}
		}

		private void UpdateInputPrompt()
		{
			// The pulse scale comes from MathE.Oscillate, with 0.9 as the first bound and
			// maxOutlineScale as the second.
			float scale = MathE.Oscillate(0.9f, maxOutlineScale, oscillateFrequency);
			promptBG.localScale = new Vector2(scale, scale);
		}

		private void ShowInputPrompt()
		{
			DOTween.To(() => bottomInputPrompt.position, x => bottomInputPrompt.position = x, originalPromptPosition, 3).SetUpdate(true);
		}

		public void OnGameOverAnimationComplete()
		{
		}
	}
}
