// Stand-in for Rewired (Rewired.UI.ControlMapper, Rewired.Components): the control-remapping screen and the player-mouse component.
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
