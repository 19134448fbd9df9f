// Stand-in for Unity (UnityEngine): cameras, with world/viewport/screen conversions computed from the transform and a fixed projection.
namespace UnityEngine
{
    public enum TransparencySortMode
    {
        Default,
        Perspective,
        Orthographic,
        CustomAxis
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public TransparencySortMode transparencySortMode { get; set; }

        /// <summary>
        /// This stub always uses the whole screen width; Unity's pixelWidth and pixelHeight follow
        /// the camera's viewport rect, which may cover only part of the screen.
        /// </summary>
        public int pixelWidth => Screen.width;

        public int pixelHeight => Screen.height;

        private float aspectSet;

        // The screen's width/height unless set.
        public float aspect
        {
            get => aspectSet > 0f ? aspectSet : pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;
            set => aspectSet = value;
        }

        // The first enabled camera tagged "MainCamera" in an active GameObject.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // Half extents of the view at distance 1 (perspective) or at any distance (orthographic).
        private Vector2 HalfExtents(float z)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            if (half.y == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            return ViewportPointToRay(ScreenToViewportPoint(pos));
        }

        public Ray ViewportPointToRay(Vector3 pos)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(pos.x, pos.y, farClipPlane));
            return new Ray(near, far - near);
        }

        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix;

        // OpenGL-style projection from the camera's settings.
        public Matrix4x4 projectionMatrix
        {
            // This stub has only a getter. In Unity, projectionMatrix can also be set, and a set
            // matrix is used instead of these settings until ResetProjectionMatrix is called.
            get
            {
                float n = nearClipPlane, f = farClipPlane;
                var m = new Matrix4x4 { m22 = -2f / (f - n) };
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect);
                    m.m11 = 1f / orthographicSize;
                    m.m23 = -(f + n) / (f - n);
                    m.m33 = 1f;
                    return m;
                }
                float cot = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                m.m00 = cot / aspect;
                m.m11 = cot;
                m.m22 = (f + n) / (n - f);
                m.m23 = 2f * f * n / (n - f);
                m.m32 = -1f;
                return m;
            }
        }
    }
}
