using UnityEngine;

namespace Wytchwood
{
    // A placed trap's jaws (TrapCritterAction): Fire() snaps them shut.
    public class Trap : MonoBehaviour
    {
        public string FireState = "Fire";

        public void Fire()
        {
            Animator animator = GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.Play(FireState);
            }
        }
    }
}
