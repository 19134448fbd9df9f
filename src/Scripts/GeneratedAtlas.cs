using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 28/04/24 Created.
/// 
/// Generates a texture from a list of viable sprites.
/// </summary>
[CreateAssetMenu(fileName = "GenerateDynamicAtlas", menuName = "Wytchwood/Mesh Atlas")]
public class GeneratedAtlas : ScriptableObject
{
    public List<Texture2D> spriteTextures = new List<Texture2D>();

    public Rect[] rects;

    public Texture2D targetTexture = null;
    public Material targetMaterial = null;
}
