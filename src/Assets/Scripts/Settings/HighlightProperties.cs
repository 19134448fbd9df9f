/*
 * Highlight colours for items and enemies; RenderHighlight reads ItemHighlightColor.
 */
using UnityEngine;

namespace Wytchwood
{
    public class HighlightProperties : ScriptableObject
    {
        public Color ItemHighlightColor = Color.white;
        public Color EnemyHighlightColor = Color.white;
    }
}
