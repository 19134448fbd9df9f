using UnityEngine;

namespace Wytchwood
{
    // One cell of an ItemContainerPanel grid: its slot index, button and rect.
    public class ItemContainerGridItem : MonoBehaviour
    {
        public int itemIndex;
        public MBButton mbButton;
        public RectTransform rectTransform;

        void Awake()
        {
            if (mbButton == null) mbButton = GetComponent<MBButton>();
            if (rectTransform == null) rectTransform = GetComponent<RectTransform>();
        }

        public void SetIndex(int index)
        {
            itemIndex = index;
        }
    }
}
