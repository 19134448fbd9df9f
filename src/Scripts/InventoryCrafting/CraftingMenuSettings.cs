/*
 * Holds data only: the asset stores these values and does nothing with them itself, so each
 * field's effect comes from whatever code reads it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    // Crafting menu tuning: the recipes listed, timings, and the unknown-recipe placeholder.
    public class CraftingMenuSettings : ScriptableObject
    {
        public List<Recipe> Spells = new List<Recipe>();
        public List<Recipe> Reagents = new List<Recipe>();
        /// <summary>
        /// Starts as a straight line from (0, 0) to (1, 1), so each input maps to the same output
        /// until the curve is edited in the asset.
        /// </summary>
        public AnimationCurve craftingCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public float CraftDuration = 1f;
        public float ItemGetAnimationLength = 1f;
        public float QuickItemGetAnimationLength = 0.3f;
        public float ErrorFlashDuration = 0.5f;
        public Sprite UnknownRecipeIcon;
        public string UnkownRecipeNameText = "Unknown Recipe";
        public string UnkownRecipeDescriptionText = "Recipe not yet discovered";
    }
}
