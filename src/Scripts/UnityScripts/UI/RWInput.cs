namespace Wytchwood
{
    // Rewired axis ids for the mouse movement (the axes PlayerInput drags with: 113, 114).
    public static class RWInput
    {
        /// <summary>
        /// UIMap negates these axes while dragging so the map follows the pointer.
        /// </summary>
        public const int MouseX = 113;
        public const int MouseY = 114;
    }
}
