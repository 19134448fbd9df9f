/*
 * Keeps the crafting categories as a tree and answers two questions by walking it recursively: how
 * many levels deep the deepest branch goes, and whether a category or any category below it holds
 * a recipe the player has discovered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    // The crafting book's tree: categories hold either child categories or recipes.
    public class CraftingData : ScriptableObject
    {
        public List<CraftingCategory> CraftingCategories = new List<CraftingCategory>();

        /// <summary>
        /// Top-level categories sit at depth 0, so an empty list or only leaf categories give 0; a
        /// category whose child has its own child gives 2.
        /// </summary>
        public int GetMaxChildDepth()
        {
            int max = 0;
            foreach (CraftingCategory category in CraftingCategories)
            {
                max = Math.Max(max, category.GetDepth());
            }
            return max;
        }

        public bool DoesCategoryHaveDiscoveredRecipes(CraftingCategory category)
        {
            List<string> known = Player.Instance.Character.DiscoveredRecipes;
            // Null entries are skipped and recipes match the discovered list by object name; if
            // none matches, the search descends into each child, stopping at the first hit.
            if (category.Recipes.Exists(r => r != null && known.Contains(r.name)))
            {
                return true;
            }
            return category.Children.Exists(DoesCategoryHaveDiscoveredRecipes);
        }
    }

    [Serializable]
    public class CraftingCategory
    {
        public string CategoryName;
        public Sprite Icon;
        public List<CraftingCategory> Children = new List<CraftingCategory>();
        public List<Recipe> Recipes = new List<Recipe>();

        public bool HasChildren => Children.Count > 0;
        public bool HasRecipes => Recipes.Count > 0;

        public int GetDepth()
        {
            int max = 0;
            foreach (CraftingCategory child in Children)
            {
                max = Math.Max(max, child.GetDepth() + 1);
            }
            return max;
        }
    }
}
