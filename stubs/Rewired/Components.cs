// Stand-in for Rewired (Rewired.UI.ControlMapper, Rewired.Components, Rewired): the control-remapping screen, the player-mouse component and the input manager object.
using UnityEngine;
using UnityEngine.Events;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public bool isOpen { get; private set; }
        public bool isFocused { get; private set; }

        public void Open()
        {
            isOpen = isFocused = true;
        }

        public void Close(bool save)
        {
            isOpen = isFocused = false;
        }
    }
}

namespace Rewired.Components
{
    // The pointer moved by the host's mouse: raises onScreenPositionChanged (wired in the inspector) when Input.mousePosition changes.
    public class PlayerMouse : MonoBehaviour
    {
        public UnityEvent<Vector2> onScreenPositionChanged = new UnityEvent<Vector2>();
        private Vector2 screenPosition;

        void Update()
        {
            Vector2 position = Input.mousePosition;
            if (position != screenPosition)
            {
                screenPosition = position;
                onScreenPositionChanged.Invoke(position);
            }
        }
    }
}

namespace Rewired
{
    // The scene object that hosts Rewired's input (Engine instantiates the "Rewired Input Manager" prefab when none is present).
    public class InputManager : MonoBehaviour
    {
    }
}
