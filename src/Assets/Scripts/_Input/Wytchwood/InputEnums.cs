namespace Wytchwood
{
    // Rewired controller map categories, enabled by name (Engine.SetControllerMap).
    public enum ControllerMap
    {
        Default,
        Menu,
        Select
    }

    public enum InputMode
    {
        None,
        KeyboardMouse,
        Gamepad,
        Touch
    }

    public enum RumbleAmount
    {
        TEENY,
        SMALL,
        MEDIUM,
        LARGE,
        VLAMBEER
    }

    // Prompt sprite sets, in PlayerInput.CurrentControllerPromptIndex order.
    public enum InputPromptSet
    {
        XboxOne,
        Xbox360,
        PS4,
        Switch,
        PC
    }
}
