/*
 * Scrolling vertical list of spell buttons for one level of the crafting menu; bars nest through
 * Parent, and Base marks the top level. CreateButton appends to six parallel lists, so one index
 * addresses a button and all its callbacks, and Clear empties them together. After buttons are
 * added, Initialize sizes the visible area. SelectByIndex then moves the selection: it fires
 * deselect and select callbacks, scrolls, updates arrows and sprites, and clears new-spell
 * markers. UpdateButtonViews greys out recipes that cannot be crafted now; it runs on enable and
 * on every player inventory update.
 */
namespace Wytchwood
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class SpellBar : MonoBehaviour
    {
        /// <summary>
        /// Index into all the parallel lists. Reset returns it to 0; Clear leaves it unchanged.
        /// </summary>
        private int selectedIndex = 0;
        private List<Image> buttonImages = new List<Image>();
        private List<RectTransform> buttonRectTransforms = new List<RectTransform>();

        /// <summary>
        /// The callback lists are filled in step with the button lists, so entry i belongs to
        /// button i. Entries may be null, so they are invoked with ?.
        /// </summary>
        private List<Action> onSelectCallbacks = new List<Action>();
        private List<Action> onDeselectCallbacks = new List<Action>();
        private List<Action> onConfirmCallbacks = new List<Action>();
        private List<Action> onCancelCallbacks = new List<Action>();
        private List<Action> onBackCallbacks = new List<Action>();

        public RectTransform ButtonPrefab;
        public GameObject DivPrefab;
        public RectTransform SubMenuArrow;
        public RectTransform Content;
        public RectTransform RectTransform;
        public Sprite SelectedButtonSprite;
        public Sprite DeselectedButtonSprite;

        public UnityEngine.UI.ScrollRect spellListScrollRect;
        public RectTransform TopArrow;
        public RectTransform BottomArrow;
        public TMPro.TMP_Text LabelText;

        private float buttonHeight;
        private float itemContainerHeight;

        /// <summary>
        /// Number of buttons visible at once. The container is sized to this many, and scrolling
        /// and the arrows are based on it.
        /// </summary>
        public int MaxNumberSpellsHeight = 3;
        /// <summary>
        /// Button count seen by the previous Initialize, used to tell whether buttons were added
        /// since.
        /// </summary>
        private int prevSpellCount;

        public CraftingCategory CraftingCategory { get; set; }

        public Image SelectedButtonImage
        {
            get
            {
                // Throws when the bar has no buttons, because the index goes into an empty list.
                return this.buttonImages[this.selectedIndex];
            }
        }

        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
        }

        public int ButtonImageCount
        {
            get
            {
                return this.buttonImages.Count;
            }
        }

        public int Depth { get; set; }

        public SpellBar Parent { get; set; }

        public bool Base { get; set; }

        public bool IsCategory
        {
            get
            {
                // A bar counts as a category list when it is the top level or when its category
                // has no recipes.
                return this.Base || !this.CraftingCategory.HasRecipes;
            }
        }

        public void Awake()
        {
            // Subscribed once in Awake so icon tints refresh whenever the player's inventory
            // changes.
            UIGame.Instance.Event_PlayerInventoryUpdated.AddListener(UIGameEvent_PlayerInventoryUpdated);
        }

        public void OnEnable()
        {
            this.UpdateButtonViews();
        }

        public void Initialize()
        {
            // Layout assumes every button has the prefab's height.
            this.buttonHeight = (ButtonPrefab.transform as RectTransform).rect.height;
            RectTransform container = Content.transform.parent as RectTransform;
            // Shows at most MaxNumberSpellsHeight buttons. With 100-unit buttons and the default
            // 3, two buttons give 200 and five give 300.
            this.itemContainerHeight = Mathf.Min(this.buttonRectTransforms.Count, MaxNumberSpellsHeight) * buttonHeight;
            container.sizeDelta = new Vector2(container.sizeDelta.x, itemContainerHeight);

            // Temp fix for weird behaviour when spellbar recipe has a child
            (this.transform as RectTransform).sizeDelta = new Vector2(container.rect.width, container.rect.height + 40);

            this.SetScrollIndicators();

            // If the bar has grown since the previous call, the index moves up one; for example,
            // going from 4 to 5 buttons turns a selected index 2 into 3.
            if (this.buttonRectTransforms.Count > this.prevSpellCount)
            {
                ++this.selectedIndex;
            }

            this.prevSpellCount = this.buttonRectTransforms.Count;
        }

        /// <summary>
        /// Check for new active spells and update the icons appropriately.
        /// </summary>
        public void UpdateButtonViews()
        {
            // Get all spell buttons
            SpellBarButton[] buttons = GetComponentsInChildren<SpellBarButton>();

            Inventory playerInventory = Player.Instance.Character.Inventory;
            HiddenPlayerInventory hiddenInventory = Player.Instance.Character.HiddenPlayerInventory;

            // GetComponentsInChildren skips inactive children by default. Category buttons have no
            // Recipe and keep their colour.
            foreach (SpellBarButton button in buttons)
            {
                // If recipe is not null(recipe isn't a category)
                if (button.Recipe != null)
                {           
                    // Ensure that it's colour is white
                    button.IconImage.color = Color.white;

                    // The recipe is checked against the hidden and carried inventories together.
                    // In the scene named "witchhouse_house", every ItemContainer that has an
                    // Inventory is added as well.
                    List<Inventory> itemInventories = new List<Inventory>() { hiddenInventory, playerInventory };

                    // If in witch house, get inside item inventories
                    if (Engine.Instance.CurrentSceneName == "witchhouse_house")
                    {
                        ItemContainer[] itemContainers = FindObjectsOfType<ItemContainer>();

                        foreach (ItemContainer container in itemContainers)
                        {
                            Inventory containerInventory = container.gameObject.GetComponent<Inventory>();

                            if (containerInventory == null)
                            {
                                continue;
                            }
                            itemInventories.Add(containerInventory);
                        }
                    }

                    bool consumeAmounts = true;
                    List<CraftingSlotResult> inventorySlots = new List<CraftingSlotResult>();
                    List<CraftingSlotResult> toolSlots = new List<CraftingSlotResult>();

                    // Only the returned bool affects the tint; the two slot lists handed to the
                    // check are cleared and dropped afterwards.
                    bool recipeMet = InventoryManager.Instance.CheckRecipeRequirements(itemInventories, button.Recipe, inventorySlots, toolSlots);

                    // If consume arent correct, also set to disabled,
                    if (!recipeMet || !consumeAmounts)
                    {
                        // If required materials are not correct, set grey,
                        button.IconImage.color = Engine.Instance.UISettings.DisabledSpellBarButtonIconColor;
                    }

                    inventorySlots.Clear();

                    toolSlots.Clear();
                }
            }
        }

        public RectTransform GetButtonRectTransform(int index)
        {
            return this.buttonRectTransforms[index];
        }

        public void SnapToFirstButton()
        {
            // Selects the last button added, not index 0, and scrolls to it.
            this.selectedIndex = this.buttonRectTransforms.Count - 1;
            this.SnapToSpell(this.buttonRectTransforms[this.selectedIndex]);
        }

        public void CreateButton(Sprite sprite, Action onSelect, Action onDeselect, Action onConfirm, Action onCancel, Action onBack, bool newSpell = false, Recipe recipe = null, bool isSelected = false, int index = -1)
        {
            // Each new button is parented under Content, so it joins the scroll list in creation
            // order.
            GameObject newButton = UnityEngine.Object.Instantiate(this.ButtonPrefab.gameObject, this.Content.transform) as GameObject;

            // Setup outline image,
            Image image = newButton.GetComponent<Image>();

            // Setup icon image,
            Image icon = newButton.transform.Find("icon_container/icon").GetComponent<Image>();

            // Setup Spell Bar Button
            SpellBarButton spell = newButton.GetComponent<SpellBarButton>();
            // Index into the category list that SetLabel reads for this button; -1 when the caller
            // passes none.
            spell.CategoryIndex = index;

            if (newSpell)
            {
                spell.StartNewSpellGradientEffect();
            }


            if (this.Parent != null)
            {
                // This button's Parent is the button currently selected in the parent bar.
                // SelectByIndex walks that chain to clear new-spell markers on ancestors.
                spell.Parent = this.Parent.GetButtonRectTransform(this.Parent.SelectedIndex).GetComponent<SpellBarButton>();
            }

            // Use the selected sprite if this button lands on the selected index and is flagged as selected
            image.sprite = this.buttonImages.Count == selectedIndex & isSelected ? this.SelectedButtonSprite : this.DeselectedButtonSprite;

            icon.sprite = sprite;
            // The count before Add equals the new button's index, which is what the sprite check
            // above compares with selectedIndex.
            this.buttonImages.Add(image);
            this.buttonRectTransforms.Add(newButton.GetComponent<RectTransform>());
            this.onSelectCallbacks.Add(onSelect);
            this.onDeselectCallbacks.Add(onDeselect);
            this.onConfirmCallbacks.Add(onConfirm);
            this.onCancelCallbacks.Add(onCancel);
            this.onBackCallbacks.Add(onBack);

            // Category buttons get no Recipe, which is how UpdateButtonViews and SelectByIndex
            // tell them apart.
            if (recipe != null && spell != null)
            {
                spell.Recipe = recipe;
            }
        }

        public void SetScrollIndicators()
        {
            // When every button fits, both arrows are hidden and the label is raised by one arrow
            // height above the base offset.
            if (this.buttonImages.Count <= MaxNumberSpellsHeight)
            {
                this.TopArrow.gameObject.SetActive(false);
                this.BottomArrow.gameObject.SetActive(false);
                this.LabelText.rectTransform.anchoredPosition = new Vector2(0, Engine.Instance.UISettings.SpellbarLabelOffset + this.BottomArrow.rect.height);
                return;
            }

            // With the default 3 and 7 buttons, CeilToInt(1.5) = 2. The bottom arrow shows while
            // selectedIndex ≤ 7 − 1 − 2 = 4, and the top arrow from index 2 up. The label drops to
            // the base offset only while the bottom arrow shows.
            if (this.selectedIndex <= this.buttonImages.Count - 1 - Mathf.CeilToInt((float)MaxNumberSpellsHeight / 2f))
            {
                this.BottomArrow.gameObject.SetActive(true);
                LabelText.rectTransform.anchoredPosition = new Vector2(0, Engine.Instance.UISettings.SpellbarLabelOffset);
            }
            else
            {
                this.BottomArrow.gameObject.SetActive(false);
                LabelText.rectTransform.anchoredPosition = new Vector2(0, Engine.Instance.UISettings.SpellbarLabelOffset + this.BottomArrow.rect.height);
            }

            if (this.selectedIndex >= Mathf.CeilToInt((float)MaxNumberSpellsHeight / 2f))
            {
                this.TopArrow.gameObject.SetActive(true);
            }
            else
            {
                this.TopArrow.gameObject.SetActive(false);
            }
        }

        public void SnapToSpell(RectTransform target)
        {
            // Forces a layout pass so button positions are current before they are measured.
            Canvas.ForceUpdateCanvases();

            // Offset between Content and the target in the scroll rect's local space; its y
            // becomes Content's new y.
            Vector2 relativePosition =
                (Vector2)this.spellListScrollRect.transform.InverseTransformPoint(this.Content.position)
                - (Vector2)this.spellListScrollRect.transform.InverseTransformPoint(target.position);

            // Clamped so the list never scrolls past its ends. With 100-unit buttons, 5 buttons
            // and 3 visible, y stays within 0 to 200; with 3 or fewer buttons the upper bound is
            // 0. The x position is kept.
            relativePosition = new Vector2(
                this.Content.anchoredPosition.x,
                Mathf.Clamp(relativePosition.y, 0, this.buttonHeight * Mathf.Max(0, this.buttonRectTransforms.Count - MaxNumberSpellsHeight)));

            this.Content.anchoredPosition = relativePosition;
        }

        public void SelectNext()
        {
            // At the last button the index stays the same, but SelectByIndex still runs the
            // deselect and select callbacks for it.
            this.SelectByIndex(this.selectedIndex, Mathf.Min(this.selectedIndex + 1, this.buttonImages.Count - 1));
            this.SetLabel();
        }

        public void SelectPrevious()
        {
            // At index 0 nothing is reselected, unlike SelectNext at the end of the list.
            if (this.selectedIndex != 0)
            {
                this.SelectByIndex(this.selectedIndex, Mathf.Max(0, this.selectedIndex - 1));
            }

            this.SetLabel();
        }

        public void SetLabel()
        {
            // Main label so fetch from data
            if (this.Base)
            {
                // Top-level bar: the label is the top-level category picked by the selected
                // button's CategoryIndex.
                List<CraftingCategory> categoryList = Engine.Instance.CraftingData.CraftingCategories;

                if (categoryList != null && categoryList.Count > 0)
                {
                    int index = buttonImages[selectedIndex].GetComponent<SpellBarButton>().CategoryIndex;

                    this.LabelText.text = categoryList[index].CategoryName;
                }
            }
            else if (!CraftingCategory.HasRecipes)
            {
                // Sub-bar without recipes: the label comes from the current category's children.
                // Bars that list recipes leave the label as it is.
                int index = buttonImages[selectedIndex].GetComponent<SpellBarButton>().CategoryIndex;

                this.LabelText.text = CraftingCategory.Children[index].CategoryName;
            }
        }

        public void ShowLabel()
        {
            if (this.Base || this.CraftingCategory != null)
            {
                this.LabelText.gameObject.SetActive(true);
            }
        }

        public void HideLabel()
        {
            this.LabelText.gameObject.SetActive(false);
        }

        public void Restore()
        {
            // Re-applies the current selection with currentIndex -1, so the select callback runs
            // without a deselect.
            this.SelectByIndex(-1, this.selectedIndex);
        }

        public void Clear()
        {
            // Clear scroll list to regenerate it,
            this.buttonImages.Clear();

            // Destroys the button objects and then empties every parallel list. selectedIndex is
            // not touched here; Reset handles it.
            foreach (RectTransform rectTransform in this.buttonRectTransforms)
            {
                Destroy(rectTransform.gameObject);
            }

            this.buttonRectTransforms.Clear();
            this.onSelectCallbacks.Clear();
            this.onDeselectCallbacks.Clear();
            this.onConfirmCallbacks.Clear();
            this.onCancelCallbacks.Clear();
            this.onBackCallbacks.Clear();
        }

        public void Reset()
        {
            if (this.buttonImages.Count > 0)
            {
                // Only the previously selected button's sprite is reverted; no callbacks run.
                this.buttonImages[this.selectedIndex].sprite = this.DeselectedButtonSprite;
            }

            // Reset index to selection to start
            this.selectedIndex = 0;
        }

        public void Confirm()
        {
            // Unlike Cancel and Back there is no empty check, so this expects at least one button.
            this.onConfirmCallbacks[this.selectedIndex]?.Invoke();
        }

        public void Cancel()
        {
            if (this.onCancelCallbacks.Count == 0)
            {
                return;
            }

            this.onCancelCallbacks[this.selectedIndex]?.Invoke();
        }

        public void Back()
        {
            if (this.onBackCallbacks.Count == 0)
            {
                return;
            }

            this.onBackCallbacks[this.selectedIndex]?.Invoke();
        }

        public void SelectByIndex() => SelectByIndex(-1, selectedIndex);

        public void SelectByIndex(int currentIndex, int newIndex)
        {
            // With no buttons there is nothing to select, so nothing changes.
            if (this.buttonImages.Count == 0)
            {
                return;
            }

            // -1 check is for the recursive case of show()
            newIndex = newIndex == -1 ? this.buttonImages.Count - 1 : newIndex;

            // The select callback is fetched before the index changes, so an out-of-range newIndex
            // throws before any deselect runs.
            Action onSelect = this.onSelectCallbacks[newIndex];

            // currentIndex -1 means there is no previous selection to deselect, as in Restore.
            if (currentIndex != -1)
            {
                this.onDeselectCallbacks[currentIndex]?.Invoke();
            }

            this.selectedIndex = newIndex;

            onSelect?.Invoke();

            // Scrolling and arrows run after the select callback and use the new index.
            this.SnapToSpell(this.buttonRectTransforms[this.selectedIndex]);
            this.SetScrollIndicators();

            // Exactly one button ends up with the selected sprite.
            for (int i = 0; i < this.buttonImages.Count; ++i)
            {
                this.buttonImages[i].sprite = i == this.selectedIndex ? this.SelectedButtonSprite : this.DeselectedButtonSprite;
            }

            // Remove signal at UI level
            SpellBarButton selectedButton = this.buttonRectTransforms[this.selectedIndex].GetComponent<SpellBarButton>();
                    
            // Remove item from craftabbles only if the button is a usable recipe
            if (selectedButton.Recipe != null && selectedButton.NewSpell)
            {
                // Selecting a new recipe clears its own marker first, then each ancestor's along
                // the Parent chain, then the entry UICrafting keeps under the recipe name.
                selectedButton.RemoveNewSpellStatus();

                SpellBarButton parentButton = selectedButton.Parent;

                // Remove signal on all neccesary parents
                while (parentButton != null)
                {
                    parentButton.RemoveNewSpellStatus();
                    parentButton = parentButton.Parent;
                }

                // Remove signal at data level
                UICrafting.Instance.RemoveNewSpell(selectedButton.Recipe.name);
            }
        }


        /// <summary>
        /// Handler registered in Awake; it refreshes the tints on each inventory update.
        /// </summary>
        private void UIGameEvent_PlayerInventoryUpdated()
        {
            this.UpdateButtonViews();
        }
    }
}
