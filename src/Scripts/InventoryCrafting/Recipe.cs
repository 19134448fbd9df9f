/*
 * Turns an item's crafting needs into what callers ask for: ingredient counts keyed by name, the
 * generic edible count and the required station type, if any.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    // On an item prefab: what crafting it takes. Each entry of RequiredIngredients is one unit (repeat a prefab for more).
    public class Recipe : MonoBehaviour
    {
        public List<GameObject> RequiredIngredients = new List<GameObject>();
        public int numOfGenericEdible;
        public bool RequiresCraftingStation;
        public CraftingStationType CraftingStationType;

        public InventoryItem InventoryItem => GetComponent<InventoryItem>();

        /// <summary>
        /// Entries are counted by object name, so prefabs A, A, B give A=2 and B=1; null entries
        /// are skipped, and an empty list gives an empty table.
        /// </summary>
        public Dictionary<string, int> GetRequiredIngredients()
        {
            var counts = new Dictionary<string, int>();
            foreach (GameObject ingredient in RequiredIngredients)
            {
                if (ingredient != null)
                {
                    counts.TryGetValue(ingredient.name, out int n);
                    counts[ingredient.name] = n + 1;
                }
            }
            return counts;
        }

        public int GetNumberOfRequiredEdibles()
        {
            return numOfGenericEdible;
        }

        /// <summary>
        /// The stored type counts only while RequiresCraftingStation is set; otherwise None is
        /// returned, whatever CraftingStationType holds.
        /// </summary>
        public CraftingStationType GetRequiredCraftingStation()
        {
            return RequiresCraftingStation ? CraftingStationType : CraftingStationType.None;
        }
    }
}
