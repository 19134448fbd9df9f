using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    // The HUD's day clock: its fill shows how far the day has run.
    public class DayTimer : MonoBehaviour
    {
        public Image Fill;

        private void Update()
        {
            if (Fill != null && TimeManager.Instance != null)
            {
                Fill.fillAmount = TimeManager.Instance.DayProgress;
            }
        }
    }
}
