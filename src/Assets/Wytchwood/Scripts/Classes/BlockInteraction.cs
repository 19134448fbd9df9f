using UnityEngine;

namespace Wytchwood
{
    // Put on an object while someone (InteractBlockedBy) is interacting with it.
    public class BlockInteraction : MonoBehaviour
    {
        public GameObject InteractBlockedBy;
    }
}
