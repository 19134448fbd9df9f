using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public class TrackNearbyResult
    {
        public Collider Collider;
        public float Distance;
        public Vector3 RelativeToTracker;
    }

    // Base of the nearby trackers: the Range and the keywords' layers to look in, and the subclass's filter of what it finds.
    public abstract class TrackNearbyBase : MonoBehaviour
    {
        public float Range = 5f;
        protected LayerMask layerMask = -1;

        protected virtual void Awake()
        {
        }

        public void SetLayerMask(List<KeyWord> keyWords)
        {
            layerMask = keyWords.ToLayerMask();
        }

        protected abstract bool PerformFiltering(TrackNearbyResult result);
    }
}
