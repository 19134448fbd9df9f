/*
 * Applies one fixed Color to every child renderer through a shared MaterialPropertyBlock, and puts
 * the renderers' own material colors back when disabled. Update writes the blocks on the first
 * frame and afterwards only while IsDirty is true, clearing it after. OnEnable sets IsDirty, so
 * each enable reapplies the color.
 */
using UnityEngine;

namespace Wytchwood
{
    [ExecuteInEditMode]
    public class TintedCutout : MonoBehaviour
    {
        public bool IsDirty { get; set; }
        public Color Color = Color.white;

        MaterialPropertyBlock block;
        Renderer[] renderers;
        bool isInitialized;

        [SerializeField, HideInInspector]
        private Color[] initialColors;

        private void OnEnable()
        {
            block = new MaterialPropertyBlock();
            renderers = GetComponentsInChildren<Renderer>( true );
            initialColors = new Color[renderers.Length];
            IsDirty = true;
            for (int i = 0; i < renderers.Length; i++)
            {
                initialColors[i] = renderers[i].sharedMaterial.color;
            }
        }
        
        private void OnDisable()
        {
            IsDirty = false;
            if (initialColors != null && renderers != null && initialColors.Length == renderers.Length)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    var r = renderers[i];
                    if ( r != null )
                    {
                        r.GetPropertyBlock(block);
                        block.SetColor( "_Color", initialColors[i] );
                        r.SetPropertyBlock(block);
                    }
                }
            }
        }

        void Update()
        {
            // Changing Color alone is not picked up after the first pass; a caller must also set
            // IsDirty to true.
            if ( isInitialized && !IsDirty )
            {
                return;
            }
            foreach ( var r in renderers )
            {
                var applyColor = Color;
                
                var parentTint = r.GetComponentInParent<GroundTintedQuad>();
                if ( parentTint != null )
                {
                    // Renderers under a GroundTintedQuad get Color multiplied by their material
                    // color, so white times (0.5, 0.8, 0.5, 1) keeps the material color unchanged.
                    applyColor = applyColor * r.sharedMaterial.color;
                }
                
                r.GetPropertyBlock(block);
                block.SetColor( "_Color", applyColor );
                r.SetPropertyBlock(block);
            }
            isInitialized = true;
            IsDirty = false;
        }
    }
}
