/*
 * Holds a ShadowOpacity value, default 1, with no behaviour of its own.
 */
using UnityEngine;

namespace Wytchwood
{
    public class GroundShadowQuad : MonoBehaviour
    {
        public float ShadowOpacity = 1;

    }
}
