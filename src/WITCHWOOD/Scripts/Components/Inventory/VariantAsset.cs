using UnityEngine;

namespace Wytchwood
{
    // A look an item may take at random: its mesh and material.
    public class VariantAsset : ScriptableObject
    {
        public Mesh Mesh;
        public Material Material;
    }
}
