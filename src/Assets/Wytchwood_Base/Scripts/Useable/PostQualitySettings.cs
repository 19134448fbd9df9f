using MBEvents;
using UnityEngine.Rendering.PostProcessing;

namespace Wytchwood
{
    // The post-processing volume the scene's Lighting sets its profile on.
    public class PostQualitySettings : MonoBehaviourSingleton<PostQualitySettings>
    {
        public PostProcessVolume Volume;

        protected override void Awake()
        {
            base.Awake();
            if (Volume == null)
            {
                Volume = GetComponent<PostProcessVolume>();
            }
        }
    }
}
