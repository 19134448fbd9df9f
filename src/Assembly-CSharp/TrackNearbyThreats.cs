/*
 * Narrows TrackNearbyBase results to threats. A nearby collider is kept only when its GameObject
 * has an Entity whose keywords pass KeywordFunctions.ContainsKeywords against the configured
 * threat keywords. Threats are set in the inspector or replaced at runtime through SetThreats,
 * which can also rebuild the base layer mask. When DrawRange is on, the editor shows the tracking
 * Range as a blue wire sphere.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public class TrackNearbyThreats : TrackNearbyBase
    {
        [SerializeField]
        private List<KeyWord> threatKeywords;

        public bool DrawRange;

        protected override void Awake()
        {
            base.Awake();
        }

        public void SetThreats(List<KeyWord> threatKeywords, bool setLayerMask = false)
        {
            // The caller's list is stored by reference, so later changes to that list also change
            // the filter.
            this.threatKeywords = threatKeywords;

            if (setLayerMask)
            {
                // Optional because the layer mask is only rebuilt from the keywords when the
                // caller asks for it.
                SetLayerMask(threatKeywords);
            }
        }

        private List<KeyWord> GetKeywords(GameObject obj)
        {
            Entity entity;

            // Stays null when the object has no Entity, which tells PerformFiltering to reject it.
            List<KeyWord> keywords = null;
            if ((entity = obj.GetComponent<Entity>()) != null)
            {
                keywords = entity.Keywords;
            }

            return keywords;
        }

        protected override bool PerformFiltering(TrackNearbyResult result)
        {
            List<KeyWord> keywords;

            // Colliders with no Entity component are never treated as threats.
            if ((keywords = GetKeywords(result.Collider.gameObject)) == null)
            {
                return false;
            }

            if (KeywordFunctions.ContainsKeywords(threatKeywords, keywords))
            {
                return true;
            }

            return false;
        }

        private void OnDrawGizmos()
        {
            if (DrawRange)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere(transform.position, Range);
            }
        }
    }
}
