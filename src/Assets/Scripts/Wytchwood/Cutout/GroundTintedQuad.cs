using UnityEngine;

namespace Wytchwood
{
    // Marks a ground quad whose own material colour tints the cutouts under it.
    public class GroundTintedQuad : MonoBehaviour
    {
    }
}
