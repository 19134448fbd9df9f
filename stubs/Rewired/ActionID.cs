// Stand-in for Rewired (Rewired): the game's generated action id constants (the ids its Input Manager gives these actions).
namespace Rewired
{
    public static class ActionID
    {
        public const int UISelectLeft = 33;
        public const int UISelectRight = 36;
        public const int UISelectUp = 37;
        public const int UISelectDown = 38;
        public const int UIConfirm = 39;
        public const int UICancel = 40;
        public const int Delete = 118;
    }
}
