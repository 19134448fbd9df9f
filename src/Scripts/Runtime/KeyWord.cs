using UnityEngine;

namespace Wytchwood
{
    // A tag an entity carries ("Player", "Critter"...); its layer mask says where physics queries find it.
    public class KeyWord : ScriptableObject
    {
        public LayerMask LayerMask;
    }
}
