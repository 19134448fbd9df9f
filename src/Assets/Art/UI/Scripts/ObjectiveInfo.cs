/*
 * Fills one detail line under a journal objective: plain text, a required, collect or use item
 * with its sprite, or a recipe to learn. Each setter first hides the image and checkmark, then
 * writes a localized label. It greys the line and shows the checkmark when CompletedObjective was
 * set beforehand or when the player already meets the requirement. Item lines count as met when
 * the item is in the quest item inventory, and recipe lines when the recipe's name is among the
 * discovered recipes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Wytchwood
{
    public class ObjectiveInfo : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI mainText;
        [SerializeField]
        private Image itemImage;
        [SerializeField]
        private GameObject completedCheckmark;

        public bool CompletedObjective;

        /// <summary>
        /// Every setter starts here, so a recipe line never shows the item image and the checkmark
        /// appears only when a later check turns it on.
        /// </summary>
        void Initialize()
        {
            itemImage.enabled = false;
            completedCheckmark.SetActive(false);
        }


        public void SetText(string text)
        {
            Initialize();
            mainText.text = text;

            if (CompletedObjective)
            {
                mainText.color = UnityEngine.Color.grey;
            }
        }

        public void SetAsRequiredItem(InventoryItem inventoryItem)
        {
            Initialize();

            // The label is translated and registered under the "UI" category, then prefixed with a
            // dash and suffixed with a colon. The item sprite supplies the item itself.
            mainText.text = "- " + WytchLocalize.TranslateAndAddToTerms("Required item", "UI") + ":";
            itemImage.sprite = inventoryItem.Sprite;
            itemImage.enabled = true;

            if (CompletedObjective || IsItemCollected(inventoryItem))
            {
                mainText.color = UnityEngine.Color.grey;
                itemImage.color = UnityEngine.Color.grey;
                completedCheckmark.SetActive(true);
            }
        }

        public void SetAsCollectItem(InventoryItem inventoryItem)
        {
            Initialize();

            mainText.text = "- " + WytchLocalize.TranslateAndAddToTerms("Collect item", "UI") + ":";
            itemImage.sprite = inventoryItem.Sprite;
            itemImage.enabled = true;

            if (CompletedObjective || IsItemCollected(inventoryItem))
            {
                mainText.color = UnityEngine.Color.grey;
                itemImage.color = UnityEngine.Color.grey;
                completedCheckmark.SetActive(true);
            }
        }

        public void SetAsUseItem(InventoryItem inventoryItem)
        {
            Initialize();

            mainText.text = "- " + WytchLocalize.TranslateAndAddToTerms("Use item", "UI") + ":";
            itemImage.sprite = inventoryItem.Sprite;
            itemImage.enabled = true;

            // Use-item lines apply the same inventory check as the other item kinds, so holding
            // the item already marks the line done.
            if (CompletedObjective || IsItemCollected(inventoryItem))
            {
                mainText.color = UnityEngine.Color.grey;
                itemImage.color = UnityEngine.Color.grey;
                completedCheckmark.SetActive(true);
            }
        }

        public void SetAsLearnRecipe(Recipe recipe)
        {
            Initialize();

            mainText.text = "- " + WytchLocalize.TranslateAndAddToTerms("Learn Recipe", "UI") + ":";

            if (CompletedObjective || IsRecipeLearned(recipe))
            {
                mainText.color = UnityEngine.Color.grey;
                completedCheckmark.SetActive(true);
            }
        }

        /// <summary>
        /// Scans the slots in order and returns true on the first slot whose item is this exact
        /// InventoryItem. An empty inventory gives false.
        /// </summary>
        bool IsItemCollected(InventoryItem inventoryItem)
        {
            var slots = PlayerCharacter.Instance.QuestItemInventory.Slots;
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].Item == inventoryItem)
                {
                    return true;
                }
            }

            return false;
        }

        bool IsRecipeLearned(Recipe recipe)
        {
            // Recipes are matched by asset name, so two recipes sharing a name count as the same.
            return PlayerCharacter.Instance.DiscoveredRecipes.Contains(recipe.name);
        }
    }
}
