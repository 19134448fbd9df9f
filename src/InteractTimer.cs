/*
 * Shows a world-anchored hold-to-confirm timer: each frame it places itself over the target's
 * screen position, fills and pitches a looping sound as progress rises, and fades and scales in or
 * out with DOTween on start, end and cancel. Callers set the target, call OnTimerStart, feed
 * SetProgress, and finish with OnTimerEnd or OnTimerCancel, which both end in Exit and deactivate
 * the object.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    public class InteractTimer : MonoBehaviour
    {
        public Image timerFill;
        public float OffsetY;
        /// <summary>
        /// Pitch change per second of held or released progress, scaled by Time.deltaTime.
        /// </summary>
        public float IncreasePitchBy = 0.25f;

        public AudioSource HoldConfirm;
        public AudioClip HoldConfirmEnd;

        private RectTransform rect;
        private Canvas mainCanvas;

        float previousProgress;
        GameObject target;

        private void Awake()
        {
            rect = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Waits until the engine is ready before reading the UI canvas, so positioning depends on
        /// this coroutine having finished.
        /// </summary>
        private IEnumerator Start()
        {
            while (!Engine.Instance.IsReady)
            {
                yield return new WaitForSeconds(0.01f);
            }

            mainCanvas = UIManager.Instance.gameObject.GetComponent<Canvas>();
        }

        private void Update()
        {
            SetPositionOnCanvas();
        }

        /// <summary>
        /// Converts the target's world position to pixels, then divides by the canvas scale factor
        /// to get canvas units. The y value is shifted by the canvas height less OffsetY. For
        /// example, with scale 2, Screen.height 1080, OffsetY 50 and the target at pixel (600,
        /// 800), the result is (300, 400 - (540 - 50)) = (300, -90).
        /// </summary>
        public void SetPositionOnCanvas()
        {
            if (target == null)
            {
                return;
            }

            Vector3 position = target.transform.position;

            Vector2 ViewportPostion = RectTransformUtility.WorldToScreenPoint(WytchCamera.Instance.CameraComponent, position);
            float inverseScaleFactor = 1f / mainCanvas.scaleFactor;
            ViewportPostion = new Vector2(ViewportPostion.x * inverseScaleFactor, ViewportPostion.y * inverseScaleFactor);
            ViewportPostion -= new Vector2(0, Screen.height * inverseScaleFactor - OffsetY);
            rect.anchoredPosition = ViewportPostion;
        }

        public void SetProgress(float value)
        {
            // Rising progress restarts the sound at pitch 1 if silent and raises pitch by
            // IncreasePitchBy per second; with 0.25, two seconds of holding gives 1.5. Otherwise
            // looping stops, letting the clip finish, and pitch falls.
            if (value > previousProgress)
            {
                if (!HoldConfirm.isPlaying)
                {
                    HoldConfirm.pitch = 1f;
                    HoldConfirm.Play();
                }

                HoldConfirm.loop = true;
                HoldConfirm.pitch += IncreasePitchBy * Time.deltaTime;
            }
            else
            {
                HoldConfirm.loop = false;
                HoldConfirm.pitch -= IncreasePitchBy * Time.deltaTime;
            }

            timerFill.fillAmount = value;
            previousProgress = value;
        }

        public void SetTarget(GameObject targetGO)
        {
            target = targetGO;
        }

        public void OnTimerStart()
        {
            gameObject.SetActive(true);
            // Killing tweens on this RectTransform, which is the same component as transform,
            // stops an in-flight end or cancel scale tween, so its Exit callback cannot deactivate
            // the timer just after it reopened.
            DOTween.Kill(rect);
            GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
            transform.DOScale(1f, 0.5f);
        }

        public void OnTimerEnd()
        {
            HoldConfirm.Stop();
            WytchAudio.Instance.Play2dClip(HoldConfirmEnd);
            GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
            transform.DOScale(0, 0.3f).OnComplete(() => Exit());
        }

        public void OnTimerCancel()
        {
            HoldConfirm.Stop();

            GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
            transform.DOScale(0, 0.5f).OnComplete(() => Exit());
        }

        private void Exit()
        {
            // Resetting scale to 2 makes the next OnTimerStart shrink in from double size to 1
            // while fading in.
            transform.localScale = Vector3.one * 2f;
            GetComponent<CanvasGroup>().alpha = 0;
            gameObject.SetActive(false);
        }
    }
}
