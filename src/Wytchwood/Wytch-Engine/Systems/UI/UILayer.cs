/*
 * Base component for each UI layer that UIManager switches focus between. SetFocusToLayer calls
 * LoseFocus on the old layer and GainFocus, then SetControllerMaps, on the new one. Subclasses
 * override these hooks to add their own behaviour. Show and Hide toggle the layer's children while
 * the layer object stays active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MBEvents;

namespace Wytchwood
{
    public class UILayer : TimeScaleIndependentUpdate
    {
        public MBEvent Event_OnGainFocus { get; } = new MBEvent();
        public MBEvent Event_OnLoseFocus { get; } = new MBEvent();

        protected RectTransform canvasRectTransform;
        [HideInInspector]
        public RectTransform RectTransform;

        protected override void Awake()
        {
            // GetComponentInParent checks the object itself first, so this gives the nearest
            // Canvas's own RectTransform.
            canvasRectTransform = this.GetComponentInParent<Canvas>().gameObject.GetComponentInParent<RectTransform>();
            RectTransform = this.GetComponent<RectTransform>();
        }

        public virtual void GainFocus()
        {
            Event_OnGainFocus.Run();
        }

        public virtual void LoseFocus()
        {
            Event_OnLoseFocus.Run();
        }

        public virtual void SetControllerMaps()
        {
            Engine.Instance.SetControllerMap(new ControllerMap[] { ControllerMap.Menu, ControllerMap.Select, ControllerMap.Default });
        }

        public virtual void Show()
        {
            // Only direct children change state. The layer object itself stays active, so its
            // updates keep running.
            for (int i = 0; i < this.transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        public virtual void Hide()
        {
            for (int i = 0; i < this.transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        public virtual bool IsCurrentlyInFocus()
        {
            return UIManager.Instance.CurrentLayer == this;
        }
    }
}
