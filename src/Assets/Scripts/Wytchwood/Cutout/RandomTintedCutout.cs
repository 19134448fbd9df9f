/*
 * Recolors every child renderer of this object in the editor with one pixel picked from the Color
 * texture, seeded from the object's position so the same placement always gets the same pixel.
 * OnEnable caches the texture's pixels, the child renderers and their material colors. Update does
 * nothing in play mode or without a texture; otherwise it writes the picked color into each
 * renderer's property block. OnDisable writes the cached material colors back through the same
 * block.
 */
using System;
using UnityEngine;

namespace Wytchwood
{
    [ExecuteInEditMode]
    public class RandomTintedCutout : MonoBehaviour
    {
        public bool IsDirty { get; set; }
        public Texture2D Color;
        /// <summary>
        /// Copy of Color.GetPixels(), row by row from the bottom row; Update indexes it as y *
        /// width + x, so for a 64-pixel-wide texture x = 3, y = 2 reads element 131.
        /// </summary>
        private Color[] sampledPixels;
        public Color tint;
        
        MaterialPropertyBlock block;
        Renderer[] renderers;
        bool isInitialized;

        [SerializeField, HideInInspector]
        private Color[] initialColors;
        
        private void OnEnable()
        {
            InitSampledPixels();
            
            block = new MaterialPropertyBlock();
            // Includes inactive children; the array is fixed here, so renderers added later are
            // not tinted until the component is enabled again.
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
                    r.GetPropertyBlock(block);
                    block.SetColor( "_Color", initialColors[i] );
                    r.SetPropertyBlock(block);
                }
            }
        }

        void Update()
        {
            if ( Application.isPlaying || Color == null )
            {
                return;
            }

            if ( Color != null )
            {
                if ( sampledPixels == null )
                {
                    InitSampledPixels();
                }
            }
            else
            {
                sampledPixels = null;
            }

            // Each axis is scaled by 10 and truncated before summing, so (1.25, 2, 0) gives 12 +
            // 20 + 0 = 32, and moves under 0.1 on an axis can leave the seed and the picked pixel
            // unchanged. This reseeds UnityEngine.Random globally on every edit-mode frame.
            UnityEngine.Random.InitState( (int) (transform.position.x * 10) + (int) (transform.position.y*10) + (int) (transform.position.z*10) );
            Color c = new Color();

            var x = UnityEngine.Random.Range( 0, Color.width );
            var y = UnityEngine.Random.Range( 0, Color.height );

            var index = y * Color.width + x;
            c = sampledPixels[ index];
            
            // Exposes the picked color publicly.
            tint = c;
            foreach ( var r in renderers )
            {
                var applyColor = c;
                var parentTint = r.GetComponentInParent<GroundTintedQuad>();
                if ( parentTint != null )
                {
                    // Under a GroundTintedQuad the pick is multiplied by the renderer's own
                    // material color instead of replacing it.
                    applyColor = applyColor * r.sharedMaterial.color;
                }
                    
                r.GetPropertyBlock(block);
                block.SetColor( "_Color", applyColor );
                r.SetPropertyBlock(block);
            }
        }

        private void InitSampledPixels()
        {
            if ( Color != null )
                sampledPixels = Color.GetPixels();
        }
    }
}
