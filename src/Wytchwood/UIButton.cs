/*
 * Turns pointer events on a UI element into UnityEvents, and groups such elements so a menu can
 * find the next usable entry and keep its selected index in step. Each pointer handler does
 * nothing unless isClickable, isInteractable and isSelectable are all true, and Awake wires the
 * cursor enter and exit callbacks onto onEnter and onExit. A UIButtonGroup owns a list of buttons
 * and writes itself into each one's InGroup, so hovering a member reports that member's list index
 * upward. EnableSelection switches every member's selectable flag at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;

namespace Wytchwood
{
    public class UIButton : MonoBehaviour, IPointerEnterHandler,
                                            IPointerExitHandler,
                                            IPointerClickHandler
    {
        /// <summary>
        /// Set only by UIButtonGroup.AddButton; it stays null for buttons outside any group, and
        /// then hovering reports no index.
        /// </summary>
        public UIButtonGroup InGroup { get; internal set; }

        [Header("Button References")]
        public RectTransform rectTransform;
        public CanvasGroup canvasGroup;
        public CanvasGroup bodyCG;

        // Visual presence states
        [SerializeField]
        [Tooltip("If the button is present, but the conditions for it are not met")]
        public bool isInteractable;
        [SerializeField] public bool isClickable = true;
        [Tooltip("If the button is present, but the conditions for it are not met")]
        public bool isSelectable;

        [Header("Button Events")]
        public UnityEvent onEnter;
        public UnityEvent onExit;
        public UnityEvent onClick;
        public UnityEvent onActivate;
        public UnityEvent onDeactivate;

        // Delegates
        public System.Action OnInputRight;
        public System.Action OnInputLeft;

        /// <summary>
        /// Falls back to components on the same GameObject when the references were not assigned in
        /// the inspector, then subscribes the cursor handlers so that any invoke of onEnter or
        /// onExit also updates CursorManager.
        /// </summary>
        protected virtual void Awake()
        {
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }

            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            onClick.AddListener(ButtonEvent_OnButtonDown);
            onEnter.AddListener(ButtonEvent_OnButtonEnter);
            onExit.AddListener(ButtonEvent_OnButtonExit);
        }


        virtual public void AddButtonDownEvent(UnityAction cb)
        {
            onClick.AddListener(cb);
        }

        virtual public void AddButtonEnterEvent(UnityAction cb)
        {
            onEnter.AddListener(cb);
        }

        virtual public void AddButtonExitEvent(UnityAction cb)
        {
            onExit.AddListener(cb);
        }

        virtual protected void OnButtonDeactivate()
        {
            onDeactivate.Invoke();
        }
        virtual protected void OnButtonActivate()
        {
            onActivate.Invoke();
        }

        //mouse click input
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isClickable) { return; }
            if (!isInteractable || !isSelectable) { return; }

            // Only the left mouse button counts as a click; right and middle clicks are ignored.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                onClick.Invoke();
            }
        }

        //mouse enter input
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!isClickable) { return; }
            if (!isInteractable || !isSelectable) { return; }

            onEnter.Invoke();

            //inform group of this selected option
            if(InGroup != null) 
            { 
                InGroup.OnSelectedButton(this); 
            }

        }

        //mouse exit input
        public void OnPointerExit(PointerEventData eventData)
        {
            if (!isClickable) { return; }
            if (!isInteractable || !isSelectable) { return; }

            onExit.Invoke();
        }

        /// <summary>
        /// Unlike the pointer handlers, these three methods skip the isClickable check, so
        /// isInteractable and isSelectable alone decide whether they fire.
        /// </summary>
        virtual public void OnButtonDown()
        {
            if (!isInteractable || !isSelectable) { return; }
            onClick.Invoke();
        }

        virtual public void OnButtonEnter()
        {
            if (!isInteractable || !isSelectable) { return; }
            onEnter.Invoke();
        }

        virtual public void OnButtonExit()
        {
            if (!isInteractable || !isSelectable) { return; }
            onExit.Invoke();

            CursorManager.Instance.OnCursorExit();
        }

        virtual public void ButtonEvent_OnButtonDown()
        {

        }
        virtual public void ButtonEvent_OnButtonEnter()
        {
            CursorManager.Instance.OnCursorEnter();
        }

        virtual public void ButtonEvent_OnButtonExit()
        {
            CursorManager.Instance.OnCursorExit();
        }


        public virtual void SetSelectable(bool selectable)
        {
            isSelectable = selectable;
        }

        /// <summary>
        /// The activate or deactivate event fires before isInteractable changes, so listeners still
        /// read the old value, and it fires even when the value is unchanged.
        /// </summary>
        public void SetInteractable(bool interactable)
        {
            if (interactable)
            {
                OnButtonActivate();
            }
            else
            {
                OnButtonDeactivate();
            }
            isInteractable = interactable;
        }
    }

    [System.Serializable]
    public class UIButtonGroup
    {
        public bool isActive { get; private set; }
        public List<UIButton> Buttons { get; } = new List<UIButton>();
        public GameObject GameObjectRoot;
        public System.Action OnSelection;

        /// <summary>
        /// A button added twice is listed twice; OnSelectedButton then reports the index of its
        /// first occurrence.
        /// </summary>
        public void AddButton(UIButton button)
        {
            Buttons.Add(button);
            button.InGroup = this;
        }

        public void OnSelectedButton(UIButton button)
        {
            if (Buttons.Contains(button) && GameObjectRoot != null)
            {
                // GetComponentInParent searches the root itself first and then its ancestors.
                MenuSetIndexInterface mInterface = GameObjectRoot.GetComponentInParent<MenuSetIndexInterface>();
                if(mInterface != null)
                {
                    mInterface.SetButtonSelection(Buttons.IndexOf(button));
                }
            }
        }

        /// <summary>
        /// Calls the exit handler directly, which skips the flag checks and the onExit event and
        /// only tells CursorManager the cursor left.
        /// </summary>
        public void ResetAllButtons()
        {
            foreach (UIButton button in Buttons)
            {
                button.ButtonEvent_OnButtonExit();
            }
        }

        /// <summary>
        /// The same four conditions that GetNextButtonIndex uses to accept a candidate.
        /// </summary>
        bool IsAnyButtonSelectable()
        {
            foreach (UIButton button in Buttons)
            {
                if (button.isInteractable && button.isSelectable && button.isClickable && button.gameObject.activeInHierarchy)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetNextButtonIndex(int currentIndex, int direction)
        {
            // Without this check the search below would never find a valid button and would loop
            // forever.
            if (!IsAnyButtonSelectable())
            {
                // No buttons are selectable, return the current index
                return currentIndex;
            }

            // Steps in the given direction and wraps at both ends until it reaches a usable
            // button. For example, with 4 buttons, current 3 and direction 1, index 4 wraps to 0;
            // if button 0 is inactive in the hierarchy it moves on to 1. If the current button is
            // the only usable one, a full loop returns it again.
            int nextIndex = currentIndex + direction;

            bool valid = false;
            while(valid == false)
            {
                if (nextIndex < 0)
                {
                    nextIndex = Buttons.Count - 1;
                }
                else if (nextIndex > Buttons.Count - 1)
                {
                    nextIndex = 0;
                }
                else if (!Buttons[nextIndex].isInteractable ||
                    !Buttons[nextIndex].isSelectable ||
                    !Buttons[nextIndex].isClickable ||
                    !Buttons[nextIndex].gameObject.activeInHierarchy)
                {
                    nextIndex += direction;
                }
                else
                {
                    valid = true;
                }
            }
            return nextIndex;
        }

        /// <summary>
        /// With disableObj false the root GameObject keeps its active state and only the buttons'
        /// selectable flags change.
        /// </summary>
        public void EnableSelection(bool active, bool disableObj = true)
        {
            isActive = active;
            foreach (UIButton button in Buttons)
            {
                button.SetSelectable(active);
            }
            if (GameObjectRoot != null && disableObj) { GameObjectRoot.SetActive(active); }

            //on enable notify listeners
            if (active && OnSelection != null) { OnSelection(); }
        }

        /// <summary>
        /// Sets each button's canvasGroup alpha to full opacity; interactability and selectability
        /// stay as they are.
        /// </summary>
        public void SetAllVisible()
        {
            foreach (UIButton button in Buttons)
            {
                button.canvasGroup.alpha = 1f;
            }
        }
    }
}
