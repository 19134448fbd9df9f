// Stand-in for Unity (UnityEngine.UI): selectable widgets (Button, Toggle, Slider, ScrollRect) whose events run their listeners.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group { get; set; }

        private bool on;

        // Turning a grouped toggle on turns the other toggles of its group off.
        public bool isOn
        {
            get => on;
            set
            {
                // Turning a grouped toggle off always works here, whereas Unity keeps it on when
                // its group disallows switching off and no other toggle is on.
                if (on == value)
                {
                    return;
                }
                on = value;
                if (value && group != null)
                {
                    foreach (Toggle other in FindObjectsOfType<Toggle>())
                    {
                        if (other != this && other.group == group)
                        {
                            other.isOn = false;
                        }
                    }
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>
        /// Changing either bound does not re-clamp the current value, as Unity's slider does.
        /// </summary>
        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        private float current;

        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (current != v)
                {
                    current = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
    }
}
