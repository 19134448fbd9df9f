/*
 * Projects the eight corners of a world box into the main camera's viewport and reports whether
 * the screen rectangle of the corners in front of the camera overlaps the view.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    // Tells whether a box in the world is on screen of the main camera.
    public class ObjectVisibility : MonoBehaviourSingleton<ObjectVisibility>
    {
        public bool IsBoundsVisible(Bounds bounds)
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                // With no main camera, everything counts as visible.
                return true;
            }
            Vector3 min = bounds.min, max = bounds.max;
            Vector2 lo = new Vector2(float.MaxValue, float.MaxValue), hi = new Vector2(float.MinValue, float.MinValue);
            bool inFront = false;
            for (int i = 0; i < 8; i++)
            {
                // The bits of i pick min or max per axis: i = 5 (binary 101) gives max x, min y
                // and max z.
                Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                Vector3 vp = cam.WorldToViewportPoint(corner);
                // Corners behind the camera are left out of the rectangle.
                if (vp.z <= 0f)
                {
                    continue;
                }
                inFront = true;
                lo = Vector2.Min(lo, vp);
                hi = Vector2.Max(hi, vp);
            }
            // An example of overlap: lo.x 0.9 and hi.x 1.3 overlap the 0 to 1 range.
            return inFront && hi.x >= 0f && lo.x <= 1f && hi.y >= 0f && lo.y <= 1f;
        }
    }
}
