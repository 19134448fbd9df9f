/*
 * Base class for per-platform user handling, exposing the most recently constructed instance
 * through Instance. Subclasses supply the name and controller index for an ID. ChangeUser builds a
 * UserDetails from them and stores it as both the current and the last user. RemoveCurrentUser
 * clears only the current user, so GetLastUser still returns the previous user after a removal.
 */
namespace Wytchwood
{
    public abstract class UserManager
    {
        public static UserManager Instance => instance;

        private static UserManager instance;
        protected UserDetails m_userDetails;
        protected UserDetails m_LastUserDetails;


        public UserManager()
        {
            // Each constructor run replaces the static instance.
            instance = this;
        }

        protected abstract string GetUserName(ulong userId);
        
        protected abstract uint GetControllerIndex(ulong userId);

        public virtual void Init()
        {
            // dummy function as this isn't needed for all platforms
        }

        public virtual void RemoveCurrentUser()
        {
            m_userDetails = null;
        }

        public virtual void ChangeUser(ulong userId)
        {
            // Runs first, so any override of RemoveCurrentUser acts before the new user is stored.
            RemoveCurrentUser();
            m_userDetails = new UserDetails(userId, GetUserName(userId), GetControllerIndex(userId));
            m_LastUserDetails = m_userDetails;
        }

        public virtual UserDetails GetCurrentUser()
        {
            return m_userDetails;
        }

        public UserDetails GetLastUser()
        {
            return m_LastUserDetails;
        }
    }
}
