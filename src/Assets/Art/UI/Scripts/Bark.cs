/*
 * Schedules its own destruction Duration seconds after being enabled, keeps itself over the barker
 * on screen every LateUpdate, and when destroyed kills that timer and asks the parent NPCBarks to
 * drop the barker from its active list.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Wytchwood
{
    // A speech bubble (an NPCBarks child) held over its barker's head for Duration seconds, then gone.
    public class Bark : MonoBehaviour
    {
        public TMP_Text BarkText;
        public GameObject Barker;
        public Bounds barkerBounds;
        public float Duration = 3f;

        private Tween tween;

        private void OnEnable()
        {
            // The false argument lets Time.timeScale stretch or freeze the delay.
            tween = DOVirtual.DelayedCall(Duration, () => Destroy(gameObject), false);
        }

        private void LateUpdate()
        {
            Camera cam = Camera.main;
            if (Barker != null && cam != null)
            {
                // The result is in screen pixels, taken at a point barkerBounds.size.y above the
                // barker's pivot; for example, a bounds 2 units tall puts the bubble 2 units
                // above.
                transform.position = cam.WorldToScreenPoint(Barker.transform.position + Vector3.up * barkerBounds.size.y);
            }
        }

        public void StopTween()
        {
            tween.Kill();
            tween = null;
        }

        private void OnDestroy()
        {
            StopTween();
            NPCBarks barks = GetComponentInParent<NPCBarks>();
            if (barks != null)
            {
                barks.RemoveFromActiveBarkers(Barker);
            }
        }
    }
}
