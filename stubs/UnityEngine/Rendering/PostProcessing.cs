// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): profiles and volumes, holding values.
namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Holds no effect settings, unlike Unity's profile.
    /// </summary>
    public sealed class PostProcessProfile : ScriptableObject
    {
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile { get; set; }
    }
}
