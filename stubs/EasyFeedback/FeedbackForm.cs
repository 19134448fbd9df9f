// Stand-in for Easy Feedback (EasyFeedback): the in-game feedback form: Show raises OnFormOpened; there is no form UI, so nothing closes it or raises OnFormClosed.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace EasyFeedback
{
    public class FeedbackForm : MonoBehaviour
    {
        public UnityEvent OnFormOpened = new UnityEvent();
        public UnityEvent OnFormClosed = new UnityEvent();

        public void Show()
        {
            OnFormOpened.Invoke();
        }

        /// <summary>Waits the frame in which the screenshot sent with the report would be taken (rendering holds values only).</summary>
        public IEnumerator FeedbackScreenshot()
        {
            yield return null;
        }
    }
}
