/*
 * A pointer-driven main menu button that colours its text by state and forwards pointer input to
 * three string UnityEvents. It always invokes these events with an empty string. The active flag
 * decides the colour and whether a click confirms, firing onSelect with a grow punch, or is
 * refused with a shrink punch. Pointer enter fires onEnter, and pointer exit goes through
 * OnDeselect to fire onExit, whatever the active state.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Wytchwood
{
    /// <summary>
    /// The event types are concrete subclasses so Unity can serialize them and show them in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class OnEnter : UnityEngine.Events.UnityEvent<string>
    {
    }

    [System.Serializable]
    public class OnSelect : UnityEngine.Events.UnityEvent<string>
    {
    }

    [System.Serializable]
    public class OnExit : UnityEngine.Events.UnityEvent<string>
    {
    }

    public class MainMenuButtonV2 : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
        IPointerExitHandler, IPointerClickHandler
    {
        public bool active;

        public RectTransform rectTransform;
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI text;

        public OnEnter onEnter;
        public OnExit onExit;
        public OnSelect onSelect;

        /// <summary>
        /// Missing references are filled from the same GameObject, and the text colour is then
        /// applied to match the serialized active flag.
        /// </summary>
        private void Awake()
        {
            if (rectTransform == null)
                rectTransform = GetComponent<RectTransform>();
            if (canvasGroup == null)
                canvasGroup = GetComponent<CanvasGroup>();

            SetActive(active);
        }

        public void SetActive(bool isActive)
        {
            active = isActive;
            if (isActive)
            {
                text.color = Engine.Instance.UIColorCollection.NeutralElement;
            }
            else
            {
                text.color = Engine.Instance.UIColorCollection.DisabledElement;
            }
        }

        /// <summary>
        /// Reapplies the neutral or disabled colour, undoing the highlight colour that OnSelect
        /// sets.
        /// </summary>
        public void SetDefault()
        {
            SetActive(active);
        }

        public void ConfirmAnim()
        {
            // Killing running tweens and resetting the scale first stops rapid clicks from
            // stacking punches and leaving the button at a drifted size.
            rectTransform.DOKill();
            rectTransform.localScale = Vector2.one;
            // DOPunchScale is called with a vibrato of zero and an elasticity of zero, giving a
            // single 0.2-second bump: outward by a tenth here, and inward by a twentieth in
            // DenyAnim.
            rectTransform.DOPunchScale(Vector2.one * 0.1f, 0.2f, 0, 0f);
        }

        public void DenyAnim()
        {
            rectTransform.DOKill();
            rectTransform.localScale = Vector2.one;
            rectTransform.DOPunchScale(Vector2.one * -0.05f, 0.2f, 0, 0f);
        }

        public void OnSelect()
        {
            // Inactive buttons keep their disabled colour when selected.
            if (!active)
                return;

            text.color = Engine.Instance.UIColorCollection.ActiveElement;
        }

        public void OnDeselect()
        {
            onExit.Invoke("");
        }

        public void OnDown()
        {
            if (!active)
            {
                DenyAnim();
            }
            else
            {
                ConfirmAnim();

                onSelect.Invoke("");
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnDown();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            onEnter.Invoke("");
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnDeselect();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
