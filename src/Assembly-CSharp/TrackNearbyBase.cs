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

    // Each frame finds the colliders within Range (on the layer mask) that the subclass's filter accepts.
    public abstract class TrackNearbyBase : MonoBehaviour
    {
        public float Range = 5f;
        public List<TrackNearbyResult> Results = new List<TrackNearbyResult>();
        protected LayerMask layerMask = -1;
        private readonly Collider[] hits = new Collider[64];

        protected virtual void Awake()
        {
        }

        public void SetLayerMask(List<KeyWord> keyWords)
        {
            layerMask = keyWords.ToLayerMask();
        }

        protected virtual void Update()
        {
            Results.Clear();
            int count = Physics.OverlapSphereNonAlloc(transform.position, Range, hits, layerMask);
            for (int i = 0; i < count; i++)
            {
                if (hits[i].gameObject == gameObject)
                {
                    continue;
                }
                Vector3 relative = hits[i].transform.position - transform.position;
                TrackNearbyResult result = new TrackNearbyResult { Collider = hits[i], Distance = relative.magnitude, RelativeToTracker = relative };
                if (PerformFiltering(result))
                {
                    Results.Add(result);
                }
            }
        }

        protected abstract bool PerformFiltering(TrackNearbyResult result);
    }
}
