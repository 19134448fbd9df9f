using UnityEngine;

namespace Wytchwood
{
    // Add this component to a script to prevent itemp pickup
    public class BlockItemPickup : MonoBehaviour
    {        
    }
}
