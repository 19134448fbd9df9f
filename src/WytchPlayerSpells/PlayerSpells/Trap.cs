using UnityEngine;

namespace Wytchwood
{
    // A placed trap's jaws (TrapCritterAction): Fire() snaps it shut once.
    public class Trap : MonoBehaviour
    {
        public string FireState = "Fire";
        public bool Fired;

        public void Fire()
        {
            Fired = true;
            Animator animator = GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.Play(FireState);
            }
        }
    }
}
