// Stand-in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): camera effects holding their settings.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class GlobalFog : MonoBehaviour
    {
        public float height = 1;
        public float heightDensity = 2;
        public float startDistance;
    }

    public class ScreenOverlay : MonoBehaviour
    {
        public enum OverlayBlendMode
        {
            Additive,
            ScreenBlend,
            Multiply,
            Overlay,
            AlphaBlend
        }

        public OverlayBlendMode blendMode = OverlayBlendMode.Overlay;
        public float intensity = 1;
        public Texture2D texture;
        public Shader overlayShader;
    }

    /// <summary>
    /// Unlike the Standard Assets Fisheye, this one has no strength settings and bends nothing.
    /// </summary>
    public class Fisheye : MonoBehaviour
    {
    }
}
