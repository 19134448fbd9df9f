using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// A set of post processing options for varying hardware renderer qualities.
/// </summary>
[CreateAssetMenu(fileName = "PostProcessingSet", menuName = "Wytchwood/PostProcessingSet")]
public class PostProcessingSet : ScriptableObject
{
    public List<PostProcessProfile> profilesPerQuality = new List<PostProcessProfile>();
}
