// Stand-in for Rewired (Rewired.UI.ControlMapper, Rewired.Components, Rewired): the control-remapping screen, the player-mouse component and the input manager object.
using UnityEngine;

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
    public class PlayerMouse : MonoBehaviour
    {
    }
}

namespace Rewired
{
    // The scene object that hosts Rewired's input (Engine instantiates the "Rewired Input Manager" prefab when none is present).
    public class InputManager : MonoBehaviour
    {
    }
}
