/*
 * Fills a recipe card in the UI. SetSpellCardValues takes a Recipe, destroys the ingredient rows
 * left from the previous recipe, writes the item image, name, lore, edible text and station text,
 * builds one row per required ingredient, and sets the craft button's colour. Ingredient counts
 * are summed over the player's inventory and the hidden player inventory. When the current scene's
 * display name is "Witch House", the count also includes every Inventory found on an ItemContainer
 * in the scene. The ingredients list is shared by the row builder, the selection methods and
 * RemoveIngredientViews, and Awake must run first because it creates that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Wytchwood.Extensions;

namespace Wytchwood
{
    public class SpellCard : MonoBehaviour
    {
        /// <summary>
        /// The prefab needs a SpellCardIngredient and an Image on its root, plus children at
        /// "counter", "itemname" and "icon_container/icon". The row builder looks these up by path
        /// and fails if one is absent.
        /// </summary>
        [SerializeField] private GameObject SpellCardIngredientPrefab;
        public int SelectedIngredientIndex { get { return selectedIngredientIndex; } }
        public Recipe CurrentRecipe { get; set; }


        public Image ItemImage;
        public TextMeshProUGUI ItemName;
        public TextMeshProUGUI ItemDescription;
        public TextMeshProUGUI RequiredEdiblesText;
        public TextMeshProUGUI RequiredStationText;
        public RectTransform RectTransform;

        public GameObject craftButton;

        public GridLayoutGroup IngredientsGrid;
        public VerticalLayoutGroup LayoutGroup;

        public RectTransform SelectionBox;


        /// <summary>
        /// Indexes into ingredients. Hide resets it to 0, but SetSpellCardValues does not.
        /// </summary>
        private int selectedIngredientIndex;

        /// <summary>
        /// Holds one RectTransform per built ingredient row, in the recipe dictionary's key order.
        /// The capacity of 3 is only an initial size.
        /// </summary>
        private List<RectTransform> ingredients;
        private RectTransform ingredientsGridRect;


        void Awake()
        {
            ingredientsGridRect = IngredientsGrid.GetComponent<RectTransform>();
            ingredients = new List<RectTransform>(3);
        }


        public void Show()
        {
            gameObject.SetActive(true);
        }


        public void Hide()
        {
            selectedIngredientIndex = 0;
            gameObject.SetActive(false);
            // After deactivating, moves the card to x = -400 and keeps its current y.
            RectTransform.anchoredPosition = new Vector2(-400f, RectTransform.anchoredPosition.y);
        }


        public bool IsIngredients()
        {
            return ingredients.Count > 0;
        }

        public bool IsLastIngredientSelected()
        {
            // With no rows, Count - 1 is -1, so this is false for any index that SelectIngredient
            // has stored.
            return ingredients.Count - 1 == selectedIngredientIndex;
        }


        /// <summary>
        /// There is no bounds check, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException. The selection box is placed by copying the row's
        /// anchoredPosition.
        /// </summary>
        public SpellCardIngredient SelectIngredient(int index)
        {
            var selectedIngredient = ingredients[index].GetComponent<SpellCardIngredient>();
            SelectionBox.anchoredPosition = ingredients[index].anchoredPosition;
            selectedIngredientIndex = index;
            return selectedIngredient;
        }


        public Entity GetSelectedIngredientEntity()
        {
            // Throws when no rows exist, because the index is 0 and the list is empty.
            return ingredients[selectedIngredientIndex].GetComponent<SpellCardIngredient>().Entity;
        }


        public void ShowSelectionBox()
        {
            SelectionBox.gameObject.SetActive(true);
        }


        public void HideSelectionBox()
        {
            SelectionBox.gameObject.SetActive(false);
        }


        public void SetSpellCardValues(Recipe recipe)
        {
            CurrentRecipe = recipe;
            var item = recipe.GetComponent<InventoryItem>();

            // Maps each ingredient name to its required count. The row builder and the
            // craft-button check both read it.
            var view = recipe.GetRequiredIngredients();

            // Old rows must be destroyed before new ones are built, or the grid would hold rows
            // from both recipes.
            RemoveIngredientViews();

            SetTopView(item);

            SetRequiredIngredientsView(view);

            SetRequiredEdiblesView(recipe.numOfGenericEdible);

            SetRequiredStationText(recipe.CraftingStationType, recipe);

            SetDescription(item);

            SetCraftButton(view, recipe);


            // Lays out the grid now, so the new rows have their final anchoredPosition before
            // SelectIngredient copies it.
            LayoutRebuilder.ForceRebuildLayoutImmediate(ingredientsGridRect);
        }

        private void SetTopView(InventoryItem item)
        {
            ItemImage.sprite = item.Sprite;
            ItemName.text = item.Entity.GetDisplayNameLocalized();

            ItemImage.rectTransform.FitImageWithinParent(ItemImage.sprite, ItemImage.transform.parent.GetComponent<RectTransform>());
        }


        private void SetRequiredIngredientsView(Dictionary<string, int> view)
        {
            Inventory playerInventory = Player.Instance.Character.Inventory;
            var hiddenPlayerInventory = Player.Instance.Character.HiddenPlayerInventory;
            List<Inventory> inventories = new List<Inventory> { playerInventory, hiddenPlayerInventory };
            //Get all inventories in the scene if the scene is the witch house
            if (SaveManager.Instance.GetCurrentSceneData().DisplayName == "Witch House")
            {
                ItemContainer[] itemContainers = FindObjectsOfType<ItemContainer>();//gets all itemContainers
                foreach (ItemContainer itemContainer in itemContainers)
                {
                    Inventory inventory = itemContainer.gameObject.GetComponent<Inventory>();
                    if (inventory == null) { continue; }
                    inventories.Add(inventory);
                }
            }
            // Only clears references here, because SetSpellCardValues has already destroyed the
            // old row objects through RemoveIngredientViews.
            ingredients.Clear();

            for (var i = 0; i < view.Keys.Count; i++)
            {
                //Create the prefab containing each ingredient and the concerned count
                var newGridElement = Instantiate(SpellCardIngredientPrefab, this.IngredientsGrid.transform);
                // A fresh child is last, so moving it to childCount - 2 puts it just before the
                // previous last child. For example, [X, new] becomes [new, X], and whatever ended
                // the grid stays at the end.
                newGridElement.transform.SetSiblingIndex(this.IngredientsGrid.transform.childCount - 2);
                newGridElement.transform.localScale = Vector3.one;

                var spellCardIngredient = newGridElement.GetComponent<SpellCardIngredient>();
                ingredients.Add(newGridElement.transform as RectTransform);

                TextMeshProUGUI countText = newGridElement.transform.Find("counter").GetComponent<TextMeshProUGUI>();
                TextMeshProUGUI nameText = newGridElement.transform.Find("itemname").GetComponent<TextMeshProUGUI>();

                // Count the quantity of the item across all gathered inventories
                var currentCount = 0;
                foreach (Inventory inventory in inventories)
                {
                    // Sums this ingredient's count across every gathered inventory, so items split
                    // between several inventories still add up to one total.
                    currentCount += InventoryManager.Instance.GetItemCountByName(inventory, view.Keys.ElementAt(i), false);
                }

                var ingredientName = view.Keys.ElementAt(i);
                InventoryItem ingredientPrefab = null;
                // A name missing from Engine.Items throws below. Any rows already built stay in
                // the grid and in the list.
                Engine.Items.TryGetValue(ingredientName, out ingredientPrefab);
                Entity entity = null;
                if (ingredientPrefab != null)
                {
                    entity = ingredientPrefab.Entity;
                }
                else
                {
                    throw new Exception("Could not find the required ingredient prefab for: " + ingredientName);
                }
                var displayName = entity.GetDisplayNameLocalized();

                // Keys.ElementAt(i) and Values.ElementAt(i) refer to the same entry, because a
                // Dictionary enumerates its keys and values in matching order.
                var requiredCount = view.Values.ElementAt(i);
                countText.text = currentCount + "/" + requiredCount;
                nameText.text = displayName;

                Image icon = newGridElement.transform.Find("icon_container/icon").GetComponent<Image>();
                Image iconContainerBG = newGridElement.transform.GetComponent<Image>();
                icon.sprite = SpellCard.GetSpriteForIngredient(view.Keys.ElementAt(i));
                // The icon and background are white when the player has enough, otherwise grey.
                // For example, 2/3 is grey and 3/3 is white.
                icon.color = currentCount >= requiredCount ? Color.white : Color.grey;
                iconContainerBG.color = currentCount >= requiredCount ? Color.white : Color.grey;

                spellCardIngredient.Entity = entity;
            }
        }


        private void SetRequiredEdiblesView(int edibles)
        {
            string edibleString = string.Empty;
            // Zero or a negative count leaves the text empty.
            if (edibles == 1)
            {
                edibleString = "Requires " + edibles.ToString() + " edible";
                
            }
            else if (edibles > 1)
            {
                edibleString = "Requires " + edibles.ToString() + " edibles";
            }
            RequiredEdiblesText.text = edibleString;
        }

        private void SetRequiredStationText(CraftingStationType craftingStationType, Recipe recipe)
        {
            string requiredStationString = string.Empty;
            // Clears the text when the recipe needs no station or names None.
            if (!recipe.RequiresCraftingStation || craftingStationType == CraftingStationType.None)
            {
                RequiredStationText.text = requiredStationString;
                return;
            }

            requiredStationString = "Requires " + craftingStationType.ToString();

            var playerCharacter = Player.Instance.Character;

            RequiredStationText.text = requiredStationString;
            // Turns white only while the player character is near a station of this type.
            RequiredStationText.color = playerCharacter.IsNearCraftingStation(craftingStationType) ? Color.white : Color.grey;
         }




        private void SetDescription(InventoryItem item)
        {
            ItemDescription.text = item.Entity.GetLoreLocalized();
        }

        private List<Inventory> GetIngredientInventories()
        {
            var inventories = new List<Inventory> { Player.Instance.Character.Inventory, Player.Instance.Character.HiddenPlayerInventory };
            if (SaveManager.Instance.GetCurrentSceneData().DisplayName == "Witch House")
            {
                foreach (ItemContainer itemContainer in FindObjectsOfType<ItemContainer>())
                {
                    Inventory inventory = itemContainer.gameObject.GetComponent<Inventory>();
                    if (inventory != null) { inventories.Add(inventory); }
                }
            }
            return inventories;
        }

        private void SetCraftButton(Dictionary<string, int> view, Recipe recipe)
        {
            var inventories = GetIngredientInventories();

            for (int i = 0; i < view.Keys.Count; i++)
            {
                // Sums the counts through the same inventory set that the row builder used, so the
                // button agrees with the row colours.
                var currentCount = inventories.Sum(inventory => InventoryManager.Instance.GetItemCountByName(inventory, view.Keys.ElementAt(i), false));

                var requiredCount = view.Values.ElementAt(i);

                // The first ingredient that falls short greys the button and stops the check.
                if (currentCount < requiredCount)
                {
                    GreyOutCraftButton(true);
                    return;
                }

                // The station test sits inside the loop, so it runs once per ingredient. A recipe
                // with no listed ingredients reaches GreyOutCraftButton(false) without ever
                // running it.
                CraftingStationType craftingStationType = recipe.GetRequiredCraftingStation();

                if(craftingStationType != CraftingStationType.None)
                {
                    if(!PlayerCharacter.Instance.IsNearCraftingStation(craftingStationType))
                    {
                        GreyOutCraftButton(true);
                        return;
                    }
                }
                

            }

            GreyOutCraftButton(false);
        }

        /// <summary>
        /// Colours every Image and legacy Text under the button: grey when b is true, white when it
        /// is false. TextMeshPro labels are not touched.
        /// </summary>
        private void GreyOutCraftButton(bool b)
        {
            var bgs = craftButton.GetComponentsInChildren<Image>();
            var texts = craftButton.GetComponentsInChildren<Text>();
            foreach (var bg in bgs)
            {
                bg.color = b ? Color.grey : Color.white;
            }

            foreach (var text in texts)
            {
                text.color = b ? Color.grey : Color.white;
            }
        }

        public void RemoveIngredientViews()
        {
            foreach (var go in ingredients)
            {
                // DestroyImmediate removes the rows from the grid within this call, before new
                // rows are inserted and the layout is rebuilt.
                DestroyImmediate(go.gameObject);
            }

            ingredients.Clear();
        }

        static Sprite GetSpriteForIngredient(string ingredient)
        {
            // When no key in Engine.Items matches, this empty sprite is returned. The loop visits
            // every entry, so a match replaces it.
            var sprite = Sprite.Create(null, new Rect(), Vector2.zero);

            foreach (var kvp in Engine.Items)
            {
                if (kvp.Key == ingredient)
                {
                    sprite = kvp.Value.GetComponent<InventoryItem>().Sprite;
                }
            }

            return sprite;
        }
    }
}
