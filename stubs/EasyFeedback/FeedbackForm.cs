// Stand-in for Easy Feedback (EasyFeedback): the in-game feedback form, opened and closed with its events.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace EasyFeedback
{
    public class FeedbackForm : MonoBehaviour
    {
        public UnityEvent OnFormOpened = new UnityEvent();
        public UnityEvent OnFormClosed = new UnityEvent();
        public bool IsOpen { get; private set; }
        public bool ScreenshotTaken { get; private set; }

        public void Show()
        {
            IsOpen = true;
            OnFormOpened.Invoke();
        }

        /// <summary>Takes the screenshot sent with the report, at the end of the frame.</summary>
        public IEnumerator FeedbackScreenshot()
        {
            yield return null;
            ScreenshotTaken = true;
        }
    }
}
