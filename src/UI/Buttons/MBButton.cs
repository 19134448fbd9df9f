/*
 * Turns pointer events on a UI graphic into button events that listeners and subclasses can use. A
 * left-button press sets a pressed state that Update turns into an OnButton event every frame
 * until release or until the pointer leaves. Each event passes through a virtual hook that by
 * default just runs its MBEvent, so subclasses can add behaviour by overriding the hook.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MBEvents;
using UnityEngine.UI;

namespace Wytchwood
{
    [RequireComponent(typeof(Graphic))]
    public class MBButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        [Header("Button References")]
        public RectTransform buttonRect;
        public CanvasGroup buttonCanvasGroup;

        [Header("Button States")]
        [SerializeField] private bool isPressed;
        private bool isOver;
        private bool isInteractable;
        private bool isAnimating;

        public bool debugging;

        public bool IsInteractable => isInteractable;
        public bool IsAnimating => isAnimating;

        public MBEvent Event_OnButtonEnter = new MBEvent();
        public MBEvent Event_OnButtonExit = new MBEvent();
        public MBEvent Event_OnButton = new MBEvent();
        public MBEvent Event_OnButtonDown = new MBEvent();
        public MBEvent Event_OnButtonUp = new MBEvent();
        public MBEvent Event_OnButtonSetInteractable = new MBEvent();
        public MBEvent Event_OnButtonSetNonInteractable = new MBEvent();

        /// <summary>
        /// Starts interactable, which also runs Event_OnButtonSetInteractable once at startup.
        /// </summary>
        public virtual void Awake()
        {
            SetInteractable(true);
        }

        public virtual void Update()
        {
            // Fires every frame while held, so Event_OnButton listeners see a repeat rather than a
            // single click.
            if (isPressed && isInteractable)
            {
                OnButton();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            isOver = true;
            OnButtonEnter();
            DebugButton(name + " Enter");
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isOver = false;
            isPressed = false; // Deselect the button on pointer exit
            OnButtonExit();
            DebugButton(name + " Exit");
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Only register left mouse button presses
            if (isInteractable && eventData.button == PointerEventData.InputButton.Left)
            {
                isPressed = true;
                OnButtonDown();
                DebugButton(name + " Down");
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Releases after the pointer has left are ignored; exit has already cleared isPressed,
            // so dragging off the button gives no up event.
            if (!isOver)
                return;

            // Only register left mouse button presses
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                isPressed = false;
                // isPressed clears even when not interactable, but the up event runs only when it
                // is.
                if (isInteractable)
                    OnButtonUp();
            }
        }

        protected virtual void OnButtonDown()
        {
            Event_OnButtonDown.Run();
        }

        protected virtual void OnButton()
        {
            Event_OnButton.Run();
        }

        protected virtual void OnButtonUp()
        {
            Event_OnButtonUp.Run();
        }

        protected virtual void OnButtonEnter()
        {
            Event_OnButtonEnter.Run();
        }

        protected virtual void OnButtonExit()
        {
            Event_OnButtonExit.Run();
        }

        protected virtual void OnButtonSetInteractable()
        {
            Event_OnButtonSetInteractable.Run();
        }

        protected virtual void OnButtonSetNonInteractable()
        {
            Event_OnButtonSetNonInteractable.Run();
        }

        /// <summary>
        /// Setting the same value again reruns its event; the hook runs after the flag changes, so
        /// listeners read the new state.
        /// </summary>
        public virtual void SetInteractable(bool interactable)
        {
            isInteractable = interactable;
            if (isInteractable)
            {
                OnButtonSetInteractable();
            }
            else
            {
                OnButtonSetNonInteractable();
            }
        }

        public virtual void SetIsAnimating(bool animating)
        {
            isAnimating = animating;
        }

        public void DebugButton(string message)
        {
            if (!debugging)
                return;

            Debug.Log(message);
        }

        /// <summary>
        /// Changes isInteractable directly rather than through SetInteractable, so neither
        /// interactable event runs; buttonCanvasGroup must be assigned.
        /// </summary>
        public void HideButton()
        {
            buttonCanvasGroup.alpha = 0f;
            isInteractable = false;
        }

        public void ShowButton()
        {
            buttonCanvasGroup.alpha = 1f;
            isInteractable = true;
        }
    }
}
