// Stand-in for Unity (UnityEngine): renderers, meshes, lights, animators and the draw-only helpers (Gizmos, GL, Graphics), holding values only.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private MaterialPropertyBlock block;
        private bool ownsMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get; set; }

        // The renderer's own copy of its shared material, made on first use (as Unity does).
        public Material material
        {
            get
            {
                if (!ownsMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                }
                ownsMaterial = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownsMaterial = true;
            }
        }


        // The mesh's bounds placed at the transform (rotation ignored), or a point at the transform.
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null && filter.sharedMesh != null)
                {
                    Bounds b = filter.sharedMesh.bounds;
                    return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
                }
                return new Bounds(transform.position, Vector3.zero);
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Clear();
            if (block != null)
            {
                properties.CopyFrom(block);
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = new MaterialPropertyBlock();
            block.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        /// <summary>
        /// The position is not kept here, unlike Unity, where the line is drawn through it.
        /// </summary>
        public void SetPosition(int index, Vector3 position)
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        private bool ownsMesh;

        public Mesh sharedMesh { get; set; }

        // The filter's own copy of its shared mesh, made on first use (as Unity does).
        public Mesh mesh
        {
            get
            {
                if (!ownsMesh && sharedMesh != null)
                {
                    sharedMesh = Object.Instantiate(sharedMesh);
                }
                ownsMesh = true;
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                ownsMesh = true;
            }
        }
    }

    public sealed class Mesh : Object
    {
        public Vector2[] uv { get; set; } = new Vector2[0];

        public Bounds bounds { get; set; }
    }

    public enum LightType
    {
        Spot,
        Directional,
        Point,
        Area
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public enum LightRenderMode
    {
        Auto,
        ForcePixel,
        ForceVertex
    }

    public sealed class Flare : Object
    {
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;

        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;

        public float range { get; set; } = 10f;

        public float spotAngle { get; set; } = 30f;

        public float cookieSize { get; set; } = 10f;

        public Texture cookie { get; set; }

        public Flare flare { get; set; }

        public LightShadows shadows { get; set; }

        public LightShadowResolution shadowResolution { get; set; } = LightShadowResolution.FromQualitySettings;

        public float shadowStrength { get; set; } = 1f;

        public float shadowBias { get; set; } = 0.05f;

        public float shadowNormalBias { get; set; } = 0.4f;

        public float shadowNearPlane { get; set; } = 0.2f;

        public LightRenderMode renderMode { get; set; }

        public float bounceIntensity { get; set; } = 1f;

        public float colorTemperature { get; set; } = 6570f;
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed { get; set; } = 1f;

        // The state last asked for by Play.
        public string currentState { get; private set; }

        public void Play(string stateName) => currentState = stateName;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }

        public static Color fogColor { get; set; }

    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>
        /// Drawing calls draw nothing here, unlike Unity; only color and matrix keep what is set.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }

        /// <summary>
        /// The matrix comes back unchanged, whereas Unity adjusts it to the graphics API in use.
        /// </summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
    }

    public static class Graphics
    {
        /// <summary>
        /// Nothing is copied to dest here, unlike Unity's Blit.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }

        public static void SetRenderTarget(RenderTexture rt)
        {
        }

        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum LightShadowResolution
    {
        FromQualitySettings = -1,
        Low,
        Medium,
        High,
        VeryHigh
    }
}
