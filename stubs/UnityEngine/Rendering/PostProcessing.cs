// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): profiles and volumes, holding values.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessProfile : ScriptableObject
    {
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        private PostProcessProfile instance;

        public PostProcessProfile sharedProfile { get; set; }

        // The volume's own copy of its shared profile, made on first use (as Unity does).
        public PostProcessProfile profile
        {
            get
            {
                if (instance == null && sharedProfile != null)
                {
                    instance = Instantiate(sharedProfile);
                }
                return instance;
            }
            set => instance = value;
        }
    }
}
