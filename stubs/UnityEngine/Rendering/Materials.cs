// Stand-in for Unity (UnityEngine): shaders, materials and property blocks (values held by property id), textures, sprites, compute shaders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        // Stable id per property name, the same for the whole run.
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }

        // One shader object per name, so shaders compare equal by name.
        public static Shader Find(string name)
        {
            // An unknown name gives a new shader here, unlike Unity, which returns null when no
            // shader of that name exists.
            if (!shaders.TryGetValue(name, out Shader s))
            {
                s = new Shader { name = name };
                shaders[name] = s;
            }
            return s;
        }

        /// <summary>
        /// The global setters store nothing, unlike Unity, where the value stays for every shader
        /// to read.
        /// </summary>
        public static void SetGlobalFloat(string name, float value)
        {
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
        }

        public static void SetGlobalTexture(string name, Texture value)
        {
        }

        public static void SetGlobalMatrix(string name, Matrix4x4 value)
        {
        }
    }

    // Property values by id; also the store behind each Material.
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            foreach (var kv in other.values)
            {
                values[kv.Key] = kv.Value;
            }
        }

        private T Get<T>(int id, T fallback) => values.TryGetValue(id, out object v) && v is T t ? t : fallback;

        public bool HasProperty(string name) => values.ContainsKey(Shader.PropertyToID(name));

        public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;

        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;

        public void SetColor(int id, Color value) => values[id] = value;

        public Color GetColor(string name) => Get(Shader.PropertyToID(name), default(Color));

        public void SetVector(string name, Vector4 value) => values[Shader.PropertyToID(name)] = value;

        public Vector4 GetVector(string name) => Get(Shader.PropertyToID(name), default(Vector4));

        public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;

        public void SetTexture(int id, Texture value) => values[id] = value;

        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name), null);

        public void Clear() => values.Clear();
    }

    public class Material : Object
    {
        private readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            properties.CopyFrom(source.properties);
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Color color
        {
            get => properties.HasProperty("_Color") ? properties.GetColor("_Color") : Color.white;
            set => properties.SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => properties.GetTexture("_MainTex");
            set => properties.SetTexture("_MainTex", value);
        }

        public Vector2 mainTextureScale
        {
            get => properties.HasProperty("_MainTex_ST") ? (Vector2)properties.GetVector("_MainTex_ST") : Vector2.one;
            set => properties.SetVector("_MainTex_ST", new Vector4(value.x, value.y, mainTextureOffset.x, mainTextureOffset.y));
        }

        public Vector2 mainTextureOffset
        {
            get
            {
                Vector4 st = properties.GetVector("_MainTex_ST");
                return new Vector2(st.z, st.w);
            }
            set => properties.SetVector("_MainTex_ST", new Vector4(mainTextureScale.x, mainTextureScale.y, value.x, value.y));
        }

        public void SetFloat(string name, float value) => properties.SetFloat(name, value);

        public void SetColor(int id, Color value) => properties.SetColor(id, value);

        public void SetTexture(string name, Texture value) => properties.SetTexture(name, value);

        public void SetTexture(int id, Texture value) => properties.SetTexture(id, value);

        /// <summary>
        /// Unity activates the pass for drawing; here nothing is activated and success is always
        /// reported.
        /// </summary>
        public bool SetPass(int pass) => true;
    }

    public abstract class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length)
            {
                throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture");
            }
            Array.Copy(colors, pixels, colors.Length);
        }

        /// <summary>
        /// Pixels stay in the array only; Unity's Apply uploads them to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        R8 = 16,
        Default = 7
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Depth and format are dropped here, unlike Unity, which keeps them on the texture.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
        }

        public bool enableRandomWrite { get; set; }

        public bool Create() => true;

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            // Each call makes a new texture and ReleaseTemporary pools nothing, whereas Unity
            // reuses released temporaries.
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // Pivot and pixelsPerUnit are ignored here, unlike Unity's sprite.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    // Values-only rendering: the data goes to no GPU.
    public sealed class ComputeBuffer
    {
        public ComputeBuffer(int count, int stride)
        {
        }

        public void SetData(Array data)
        {
        }

        public void Release()
        {
        }
    }

    public sealed class ComputeShader : Object
    {
        private readonly List<string> kernels = new List<string>();

        public int FindKernel(string name)
        {
            if (!kernels.Contains(name))
            {
                kernels.Add(name);
            }
            return kernels.IndexOf(name);
        }

        public void SetTexture(int kernelIndex, string name, Texture texture)
        {
        }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer)
        {
        }

        public void SetFloat(string name, float value)
        {
        }

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
        }
    }
}
