/*
 * Fit resizes this RectTransform to a child's size plus padding. The child is the assigned one, or
 * else the first transform child. When that child has a GridLayoutGroup, the size comes from the
 * grid settings and the count of active children rather than the child's current rect. Nothing
 * changes until Fit is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    // Sizes this RectTransform to its child's preferred size plus padding: for a GridLayoutGroup child, the cells of its
    // active children laid out by the grid's constraint; otherwise the child's rect.
    public class FitToChildPreferredSize : MonoBehaviour
    {
        public RectTransform child;
        public Vector2 padding;

        public void Fit()
        {
            // Falls back to child 0. With no target, or if this object is not a RectTransform, the
            // call returns without changing anything.
            RectTransform target = child != null ? child : (transform.childCount > 0 ? transform.GetChild(0) as RectTransform : null);
            RectTransform self = transform as RectTransform;
            if (target == null || self == null) return;
            Vector2 size = target.rect.size;
            GridLayoutGroup grid = target.GetComponent<GridLayoutGroup>();
            if (grid != null)
            {
                int n = 0;
                for (int i = 0; i < target.childCount; i++)
                {
                    // Only children that are themselves active are counted.
                    if (target.GetChild(i).gameObject.activeSelf) n++;
                }
                // A fixed column count is used as given; fixed rows give ceil(n / rows); flexible
                // gives ceil(sqrt n). For example, 7 items with 3 fixed rows give 3 columns.
                int cols = grid.constraint == GridLayoutGroup.Constraint.FixedColumnCount ? grid.constraintCount
                    : grid.constraint == GridLayoutGroup.Constraint.FixedRowCount ? Mathf.CeilToInt(n / (float)grid.constraintCount)
                    : Mathf.CeilToInt(Mathf.Sqrt(n));
                // Clamped to between 1 and max(n, 1). So 4 fixed columns with 2 items give 2, and
                // 0 items give 1 column and 1 row.
                cols = Mathf.Max(1, Mathf.Min(cols, Mathf.Max(n, 1)));
                int rows = Mathf.Max(1, Mathf.CeilToInt(n / (float)cols));
                // Example: 5 items, 2 columns, 100-unit cells, 10 spacing, no grid padding gives 3
                // rows. Width is 2*100 + 10 = 210; height is 3*100 + 2*10 = 320.
                size = new Vector2(grid.padding.left + grid.padding.right + cols * grid.cellSize.x + (cols - 1) * grid.spacing.x,
                    grid.padding.top + grid.padding.bottom + rows * grid.cellSize.y + (rows - 1) * grid.spacing.y);
            }
            self.sizeDelta = size + padding;
        }
    }
}
