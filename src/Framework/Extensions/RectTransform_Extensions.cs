/*
 * RectTransform helpers for UI: mapping one rect's position into another rect's anchored space,
 * sizing an image to fit its parent, and two overlap tests that build plain Rects from position
 * and size.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood.Extensions
{
    public static class RectTransformE
    {
        public static Vector2 SwitchToRectTransform(this RectTransform from, RectTransform to)
        {
            Vector2 localPoint;
            Vector2 fromPivotDerivedOffset = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
            // A null camera maps world to screen as for a screen-space overlay canvas; the source
            // rect's pivot-derived offset (width times pivot plus rect minimum, per axis) is then
            // added in screen space.
            Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, from.position);

            screenP += fromPivotDerivedOffset;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenP, null, out localPoint);

            Vector2 pivotDerivedOffset = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin);
            // The point in to's local space is added to to's current anchoredPosition, less to's
            // own pivot-derived offset.
            return to.anchoredPosition + localPoint - pivotDerivedOffset;
        }

        public static void FitImageWithinParent(this RectTransform self, Sprite sprite, RectTransform parent)
        {
            if (sprite == null)
            {
                return;
            }

            float imageWidth = sprite.rect.width;
            float imageHeight = sprite.rect.height;

            // Each limit is 90% of the parent's size and each axis is clamped on its own, so a
            // 200x50 sprite in a 100x100 parent gets 90x50.
            float maxImageWidth = parent.rect.width - (parent.rect.width / 10f);
            float maxImageHeight = parent.rect.height - (parent.rect.height / 10f);

            float scaledWidth = Mathf.Min(imageWidth, maxImageWidth);
            float scaledHeight = Mathf.Min(imageHeight, maxImageHeight);

            self.sizeDelta = new Vector2(scaledWidth, scaledHeight);
        }

        /// <summary>
        /// RectTransform.Overlaps includes DrivenRectTransformTracker, so we can't call it from a script if it is driven.
        /// (this is a workaround)
        /// </summary>
        public static bool OverlapsLocalRect(this RectTransform self, RectTransform other)
        {
            // Local positions are taken as the rect corners, so both transforms need the same
            // parent for the comparison to line up.
            var rect1 = new Rect(self.localPosition.x, self.localPosition.y, self.rect.width, self.rect.height);
            var rect2 = new Rect(other.localPosition.x, other.localPosition.y, other.rect.width, other.rect.height);
            return rect1.Overlaps(rect2);
        }

        public static bool OverlapsRectOnCanvas(this RectTransform self, RectTransform other)
        {
            // World positions are paired with unscaled local sizes.
            var rect1 = new Rect(self.position.x, self.position.y, self.rect.width, self.rect.height);
            var rect2 = new Rect(other.position.x, other.position.y, other.rect.width, other.rect.height);
            return rect1.Overlaps(rect2);
        }
    }
}
