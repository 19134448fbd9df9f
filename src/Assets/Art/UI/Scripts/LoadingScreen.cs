/*
 * Fades a full-screen CanvasGroup used as the loading cover. It starts fully opaque in Start. The
 * fade-in methods go from transparent to opaque and call back when done, and FadeOutLoadingScreen
 * holds the cover briefly before fading it away. Every tween runs on unscaled time, so fades still
 * play while gameplay time is stopped.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    public class LoadingScreen : MonoBehaviour
    {
        CanvasGroup canvasGroup;

        void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            // This is a global DOTween setting, so it affects every tween in the game and not only
            // these fades.
            DOTween.useSmoothDeltaTime = true;
        }

        private void Start()
        {
            canvasGroup.alpha = 1.0f;
        }

        public void FadeInLoadingScreen(TweenCallback callback = null, float fadeTime = 0f)
        {
            // A fadeTime of zero, the default, means the engine's ScreenFadeTime from the UI
            // settings is used.
            if (fadeTime == 0)
            {
                fadeTime = Engine.Instance.UISettings.ScreenFadeTime;
            }

            canvasGroup.alpha = 0f;
            canvasGroup.DOFade(1.0f, fadeTime).OnComplete(callback).SetUpdate(true);
        }

        public void FadeInLoadingScreenSleepTransition(TweenCallback callback = null)
        {
            canvasGroup.alpha = 0f;
            // The sleep transition uses a fixed five-second fade instead of the UI settings.
            canvasGroup.DOFade(1.0f, 5.0f).OnComplete(callback).SetUpdate(true);
        }

        public void FadeOutLoadingScreen(TweenCallback engineReadyCallback = null,
            TweenCallback fadeCompleteCallback = null, bool longFade = false)
        {
            var time = Engine.Instance.UISettings.ScreenFadeTime;
            if (longFade)
            {
                time = Engine.Instance.UISettings.LongScreenFadeTime;
                // A long fade also clears the engine's long-fade flag.
                Engine.Instance.SetLongFadeIn(false);
            }

            canvasGroup.alpha = 1.0f;
            Sequence fadeLoadingScreenSequence = DOTween.Sequence().SetUpdate(true).OnComplete(fadeCompleteCallback);
            // This tween keeps alpha at 1 for 0.1 seconds only so that engineReadyCallback fires
            // while the screen is still covered. With a ScreenFadeTime of 1, the whole sequence
            // lasts 0.1 + 0.2 + 1 = 1.3 seconds before fadeCompleteCallback runs.
            Tween triggerEngineReadyTween = canvasGroup.DOFade(1.0f, 0.1f).OnComplete(engineReadyCallback);
            fadeLoadingScreenSequence.Append(triggerEngineReadyTween);
            fadeLoadingScreenSequence.AppendInterval(0.2f);
            fadeLoadingScreenSequence.Append(canvasGroup.DOFade(0.0f, time));
            fadeLoadingScreenSequence.Play();
        }
    }
}
