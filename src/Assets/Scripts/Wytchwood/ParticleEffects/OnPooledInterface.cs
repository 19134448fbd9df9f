namespace Wytchwood
{
    // Components told when their particle effect goes back to the pool.
    public interface OnPooledInterface
    {
        /// <summary>
        /// Called just before the effect is deactivated and returned to its pool.
        /// </summary>
        void OnPooled();
    }
}
