/*
 * Holds shared UI colours in an asset: states for menu elements, and the two crafting-icon colours
 * grouped in a serializable nested class so they are stored together.
 */
using System;
using UnityEngine;

namespace Wytchwood
{
    // The UI's shared palette (menu element states, crafting icon borders).
    public class UIColorCollection : ScriptableObject
    {
        [Serializable]
        public class CraftingIconColors
        {
            public Color HighlightedColor = Color.white;
            public Color UnselectableColor = Color.gray;
        }

        public Color NeutralElement = Color.white;
        public Color DisabledElement = Color.gray;
        public Color ActiveElement = Color.yellow;
        public CraftingIconColors CraftingIcons = new CraftingIconColors();
    }
}
