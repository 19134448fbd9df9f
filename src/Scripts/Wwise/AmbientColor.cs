using UnityEngine;

/// <summary>
/// 03/04/24 Created.
/// 
/// For setting the color of ambient music based on environment.
/// </summary>
public class AmbientColor : MonoBehaviour
{
    public Color Color;
}
