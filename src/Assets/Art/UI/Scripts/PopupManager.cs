/*
 * Shows a single name popup over whatever entity the player currently targets. This applies to
 * transition exits and entrances and to entities flagged to show their name on highlight. One
 * popup instance is reused across targets, and it is destroyed when the target is cleared or does
 * not qualify.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    public class PopupManager : MonoBehaviour
    {
        Canvas mainCanvas;

        [SerializeField]
        GameObject popupPrefab;

        [SerializeField]
        float exitPopupYOffset;

        Popup lastPopUp;

        void Awake()
        {
            mainCanvas = UIManager.Instance.gameObject.GetComponent<Canvas>();
        }

        void Start()
        {
            // Subscription happens in Start instead of Awake, presumably so Player.Instance exists
            // by then.
            Player.Instance.Event_TargetEntityChanged.AddListener(TargetEntityChanged);
        }

        /// <summary>
        /// Writes the new instance into the caller's variable through ref, so TargetEntityChanged
        /// can fill lastPopUp in place.
        /// </summary>
        public void CreatePopup(ref Popup popup)
        {
            popup = Instantiate(popupPrefab, transform).GetComponent<Popup>();
        }

        private void TargetEntityChanged(Entity entity)
        {
            if (entity != null)
            {
                if (entity.GetComponent<TransitionExit>() ||
                    entity.GetComponent<TransitionEntrance>() || entity.ShowNameOnHighlight)
                {
                    if (lastPopUp == null)
                    {
                        CreatePopup(ref lastPopUp);
                    }

                    var collider = entity.GetComponent<Collider>();

                    if (collider != null)
                    {
                        // The label sits above the collider's full height plus the serialized
                        // offset. For example, a collider 2 units tall with an offset of 0.5 puts
                        // it 2.5 units above the entity's position.
                        lastPopUp.Initialize(entity.GetDisplayNameLocalized(), entity.transform,
                            collider.bounds.size.y + exitPopupYOffset);
                    }
                    else
                    {
                        lastPopUp.Initialize(entity.GetDisplayNameLocalized(), entity.transform, exitPopupYOffset);
                    }

                    // Returning here keeps the reused popup alive. Only a null or non-qualifying
                    // target reaches the cleanup below.
                    return;
                }
            }

            if (lastPopUp != null)
            {
                Destroy(lastPopUp.gameObject);
                lastPopUp = null;
            }
        }
    }
}
