/*
 * Holds a Material reference only; nothing in it uses the material.
 */
using UnityEngine;

namespace Wytchwood
{
    public class HighlightSubstituteMaterial : MonoBehaviour
    {
        public Material Material;
    }
}
