using UnityEngine;

namespace Wytchwood
{
    // Picking this item up gives ItemToPickup (AmountToPickup of it) instead.
    public class AlternatePickup : MonoBehaviour
    {
        public GameObject ItemToPickup;
        public int AmountToPickup = 1;
        public bool DestroyOnPickup = true;
    }
}
