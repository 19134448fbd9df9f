/*
 * Keeps a ground quad's texture tiled to its size, both in the editor and at runtime. While
 * Activate is set, each Update rewrites the quad's four UVs scaled by the local scale and sets the
 * texture scale on a private copy of its material. With tileUVs off it restores unit UVs and
 * texture scale. The first call only fetches the mesh, then adjusts straight away.
 */
using UnityEngine;

namespace Wytchwood
{
    [ExecuteInEditMode]
    public class GroundUVAdjuster : MonoBehaviour
    {
        public bool Activate;
        public bool tileUVs = true;
        public float scaleAdjust = 1;
        
        private Mesh mesh;
        private Material material;

        /// <summary>
        /// Copies the shared material once and assigns the copy, so texture scale changes do not
        /// reach other objects using the original.
        /// </summary>
        private Material GetMaterial()
        {
            MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
            if ( material == null )
            {
                material = new Material( meshRenderer.sharedMaterial );
                meshRenderer.sharedMaterial = material;
            }
            return material;
        }
        
        // UVs don't depend on 3d vertex positions, so we normalize the uvs for the vertices of our quad
        static Vector2 uv0 = new Vector2( 0, 0 );
        static Vector2 uv1 = new Vector2( 1, 1 );
        static Vector2 uv2 = new Vector2( 1, 0 );
        static Vector2 uv3 = new Vector2( 0, 1 );
        
        void InitMesh()
        {
            // MeshFilter.mesh gives this object its own mesh instance, so UV writes do not change
            // the shared mesh asset.
            mesh = gameObject.GetComponent<MeshFilter>().mesh;
            AdjustUVs();
        }

        void Update()
        {
            AdjustUVs();
        }

        public void AdjustUVs()
        {
            if ( !Activate )
            {
                return;
            }
            
            // NOTE - have to adjust both the mesh and the material to produce proper tiling
            
            if ( mesh != null ) 
            {
                // Next, we take our scale.
                Vector3 scale = transform.localScale;
                // Only the first four entries are filled, so the mesh needs at least four UVs; any
                // further ones are set to zero.
                Vector2[] uvs = new Vector2[mesh.uv.Length];
                if (tileUVs)
                {
                    // With local scale (4, 2) and scaleAdjust 1, uv1 becomes (4, 2) and the
                    // texture scale (0.04, 0.02).
                    uvs[ 0 ] = new Vector2( uv0.x * scale.x, uv0.y * scale.y );
                    uvs[ 1 ] = new Vector2( uv1.x * scale.x, uv1.y * scale.y );
                    uvs[ 2 ] = new Vector2( uv2.x * scale.x, uv2.y * scale.y );
                    uvs[ 3 ] = new Vector2( uv3.x * scale.x, uv3.y * scale.y );
                
                    // textures may be 100x100x100, scaled up
                    Material mat = GetMaterial();
                    mat.mainTextureScale = new Vector2( scale.x / 100f * scaleAdjust, scale.y / 100f * scaleAdjust);
                }
                else
                {
                    uvs[ 0 ] = uv0;
                    uvs[ 1 ] = uv1;
                    uvs[ 2 ] = uv2;
                    uvs[ 3 ] = uv3;
                    
                    Material mat = GetMaterial();
                    mat.mainTextureScale = new Vector2( 1, 1);
                }
                mesh.uv = uvs;
            }
            else
            {
                InitMesh();
            }
            
        }
    }
}
