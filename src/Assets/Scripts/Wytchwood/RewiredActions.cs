namespace Wytchwood
{
    // Rewired action ids by name (the ids PlayerInput reads: interact 2, UI cancel 40).
    public static class RewiredActions
    {
        public const int INTERACT = 2;
        public const int CANCEL = Rewired.ActionID.UICancel;
    }
}
