/*
 * Keeps a text label pinned above a world object by projecting the target position, raised by
 * yOffset, to screen space every frame while a target is set.
 */
using TMPro;
using UnityEngine;

namespace Wytchwood
{
    public class Popup : MonoBehaviour
    {
        TextMeshProUGUI popupText;
        Transform targetTransform;
        float yOffset;

        void Awake()
        {
            popupText = GetComponentInChildren<TextMeshProUGUI>();
        }

        void Update()
        {
            if (targetTransform != null)
            {
                SetPosition();
            }
        }

        void SetPosition()
        {
            // The raised world point is projected through the game camera, and the resulting
            // screen pixels are written straight into transform.position.
            var screenPoint = RectTransformUtility.WorldToScreenPoint(WytchCamera.Instance.CameraComponent,
                targetTransform.position + Vector3.up * yOffset);
            transform.position = screenPoint;
        }

        public void Initialize(string text, Transform targetTransform, float yOffset)
        {
            popupText.text = text;
            this.targetTransform = targetTransform;
            this.yOffset = yOffset;
            // Positioning right away avoids a frame in which the label sits at its old place
            // before the next Update.
            SetPosition();
        }
    }
}
