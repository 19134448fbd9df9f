using DG.Tweening;
using UnityEngine;

namespace Wytchwood
{
    // A small "something new" marker on a HUD or menu icon: pops in when shown, hidden by default.
    public class NotificationPing : MonoBehaviour
    {
        public void Show()
        {
            transform.DOKill();
            gameObject.SetActive(true);
            transform.localScale = Vector3.zero;
            transform.DOScale(1f, 0.2f).SetUpdate(true);
        }

        public void Hide()
        {
            transform.DOKill();
            gameObject.SetActive(false);
        }

        public void ReturnToDefault()
        {
            Hide();
            transform.localScale = Vector3.one;
        }
    }
}
