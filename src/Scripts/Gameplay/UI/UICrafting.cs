/*
 * Drives a crafting menu made of a horizontal row of spell bars. The root bar lists top-level
 * categories, and each deeper bar lists the child categories or discovered recipes of the category
 * picked in the bar to its left. Picking a recipe shows a spell card, and crafting starts from
 * there. Bars are built once when the engine is ready, then pushed onto spellBarStack as the
 * player drills in and popped as they back out; selectedSpellBarIndex points at the stack entry
 * that receives navigation input. The push and pop happen inside the button closures built in
 * SetupCategoryBar and SetupSpellBar, so stack and index change through those as well as through
 * the input handlers. Newly learned recipe names collect in newSpells to flag buttons, and every
 * open bar is rebuilt on Show or on Event_UpdateRecipes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MBEvents;
using Wytchwood.Extensions;

namespace Wytchwood
{
    /// <summary>
    /// Single active instance; listeners for input and crafting events are registered only by the
    /// first one to wake.
    /// </summary>
    public class UICrafting : UILayer
    {
        /// <summary>
        /// Every bar created by CreateSpellBars, indexed by depth: entry i has Depth i and its
        /// Parent is entry i - 1.
        /// </summary>
        public List<SpellBar> spellBars = new List<SpellBar>();

        /// <summary>
        /// Bars currently shown, from left to right; a bar's position here also sets its horizontal
        /// offset in ShowSpellBar.
        /// </summary>
        private List<SpellBar> spellBarStack = new List<SpellBar>();
        /// <summary>
        /// Index into spellBarStack, not spellBars; it is decremented by MoveSpellBarFocusDown and
        /// set by MoveSpellBarFocusUp.
        /// </summary>
        private int selectedSpellBarIndex = 0;
        /// <summary>
        /// While true, left and right move between ingredients on the spell card instead of between
        /// bars.
        /// </summary>
        private bool selectedSpellCard = false;
        /// <summary>
        /// Recipe names learned while this menu exists; duplicates are possible because
        /// PlayerEvent_RecipeLearned adds without checking.
        /// </summary>
        private List<string> newSpells = new List<string>();

        /// <summary>
        /// Kept so a new crafted-item flight can first complete the previous one.
        /// </summary>
        private Tweener spellbookItemTweener;
        private Tweener itembarItemTweener;
        /// <summary>
        /// Kept so a focus change can kill a running fade before starting the opposite one.
        /// </summary>
        private Tweener overlayTweener;

        public static MBEvent Event_CraftingMenuOpened { get; } = new MBEvent();
        public static MBEvent Event_ToggleCrafting { get; } = new MBEvent();
        public static MBEvent Event_UpdateRecipes { get; } = new MBEvent();
        public static MBEvent Event_SpellCardShown { get; } = new MBEvent();
        public static MBEvent Event_SpellCardHidden { get; } = new MBEvent();

        public GameObject SpellBarPrefab;
        public Image Overlay;
        public RectTransform SpellBars;
        /// <summary>
        /// Assigned in Awake from a path under the parent, so it is hidden from the inspector.
        /// </summary>
        [HideInInspector]
        public GameObject SpellBookClosed;
        public GameObject SpellBookOpen;
        public GameObject SpellBookControlPrompt;
        public SpellCard SpellCard;
        public RectTransform craftedItemGraphicTemplate;
        public CraftingInspectorCard InspectorCard;
        public RectTransform InfoWindows;

        private RectTransform InspectorCardRT;
        /// <summary>
        /// Captured in Start and used by StartSpellCardInit to lift the card by half this height.
        /// </summary>
        private float initialSpellCardHeight;
        /// <summary>
        /// Set only by ShowSpellBars; Show uses it to build the bars lazily if Start found no
        /// recipes.
        /// </summary>
        private bool initialized = false;

        public static UICrafting Instance { get; private set; }

        /// <summary>
        /// Consumed and cleared by the next Confirm press, and also cleared on LoseFocus.
        /// </summary>
        public bool OpenedCraftingStation { get; set; }

        /// <summary>
        /// A second instance still runs base.Awake but registers nothing and leaves Instance
        /// unchanged.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (Instance == null)
            {
                Instance = this;

                SpellBookClosed = transform.parent.Find("Game/spellbook_closed").gameObject;

                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputSelectUp.AddListener(UIEvent_SelectUp);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputSelectDown.AddListener(UIEvent_SelectDown);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputSelectLeft.AddListener(UIEvent_SelectLeft);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputSelectRight.AddListener(UIEvent_SelectRight);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputConfirm.AddListener(UIEvent_Confirm);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputCancel.AddListener(UIEvent_Cancel);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputExit.AddListener(UIEvent_Exit);

                Event_ToggleCrafting.AddListener(UICraftingEvent_ToggleCrafting);
                Event_UpdateRecipes.AddListener(UICraftingEvent_Rebuild);

                // Cached because ShowInspectorCard and HideInspectorCard reposition it on every
                // ingredient change.
                InspectorCardRT = InspectorCard.transform as RectTransform;
            }
        }

        /// <summary>
        /// Polls every 0.01 seconds until the engine is ready, because CreateSpellBars reads the
        /// crafting data.
        /// </summary>
        IEnumerator Start()
        {
            while (!Engine.Instance.IsReady)
            {
                yield return new WaitForSeconds(0.01f);
            }

            CreateSpellBars();

            // Read before any recipe has been shown on the card.
            initialSpellCardHeight = SpellCard.RectTransform.rect.height;

            // With no discovered recipes, the bars stay inactive and Show builds them once recipes
            // exist.
            if (Player.Instance.Character.DiscoveredRecipes.Count > 0)
            {
                ShowSpellBars();
            }

            Player.Instance.Event_NewRecipeLearned.AddListener(PlayerEvent_RecipeLearned);
        }

        /// <summary>
        /// Opens the root bar and, straight away, the bar for the root's selected category, so the
        /// menu starts two columns deep. This needs at least two bars, which CreateSpellBars always
        /// provides through its + 2.
        /// </summary>
        private void ShowSpellBars()
        {
            spellBars[0].Base = true;
            ShowSpellBar(spellBars[0], null);
            spellBars[0].ShowLabel();
            spellBars[0].SetLabel();

            // CategoryIndex is the index into the full CraftingCategories list that
            // SetupCategoryBar passed in. Skipped categories do not shift it, so it stays valid as
            // a lookup here.
            SpellBarButton button = spellBars[0].GetButtonRectTransform(spellBars[0].SelectedIndex).GetComponent<SpellBarButton>();
            ShowSpellBar(spellBars[1], Engine.Instance.CraftingData.CraftingCategories[button.CategoryIndex]);
            spellBars[1].ShowLabel();
            spellBars[1].SetLabel();

            initialized = true;
        }

        /// <summary>
        /// Creates one inactive bar per possible column. If GetMaxChildDepth returns 1, three bars
        /// are made (depths 0, 1 and 2), each parented to the one before.
        /// </summary>
        private void CreateSpellBars()
        {
            int spellBarCount = Engine.Instance.CraftingData.GetMaxChildDepth() + 2;

            for (int i = 0; i < spellBarCount; i++)
            {
                SpellBar spellBar = Instantiate(SpellBarPrefab, SpellBars.transform).GetComponent<SpellBar>();
                spellBar.Depth = i;
                spellBar.gameObject.SetActive(false);

                if (i != 0)
                {
                    spellBar.Parent = spellBars[i - 1];
                }

                spellBars.Add(spellBar);
            }
        }

        /// <summary>
        /// Places the card one column right of the last open bar. Bars sit at CraftingSpacingX *
        /// stack position, so with a spacing of 300 and three open bars (0, 300, 600) the card
        /// lands at x 900.
        /// </summary>
        private void StartSpellCardInit(Recipe recipe)
        {
            SpellCard.Show();
            SpellCard.SetSpellCardValues(recipe);

            SpellCard.RectTransform.anchoredPosition = new Vector2(
                Engine.Instance.UISettings.CraftingSpacingX * spellBarStack.Count,
                Engine.Instance.UISettings.CraftingSpacingY + initialSpellCardHeight / 2
            );
        }

        /// <summary>
        /// Adds one button per category that has discovered recipes. Every callback targets
        /// spellBars[Depth + 1], so this bar must not be the deepest one in spellBars when a button
        /// fires. The last argument is the category's index in the given list, counted before any
        /// skipping.
        /// </summary>
        private void SetupCategoryBar(SpellBar spellBar, List<CraftingCategory> categories)
        {
            for (int i = 0; i < categories.Count; i++)
            {
                // Copied into a local because all closures share the for loop's single i; by the
                // time a button fires, i would equal categories.Count.
                CraftingCategory craftedCategory = categories[i];

                if (Engine.Instance.CraftingData.DoesCategoryHaveDiscoveredRecipes(craftedCategory))
                {
                    bool isNewSpell = DoesCategoryHaveNewRecipe(craftedCategory);
                    spellBar.CreateButton(categories[i].Icon, () =>
                    {
                        ShowSpellBar(spellBars[spellBar.Depth + 1], craftedCategory);
                    }, () =>
                    {
                        HideSpellBar(spellBars[spellBar.Depth + 1]);
                    }, () =>
                    {
                        MoveSpellBarFocusUp(spellBars[spellBar.Depth + 1]);
                    }, () =>
                    {
                        HideSpellBar(spellBars[spellBar.Depth + 1]);
                        MoveSpellBarFocusDown(spellBar);
                    }, () =>
                    {
                        HideSpellBar(spellBars[spellBar.Depth + 1]);
                        MoveSpellBarFocusDown(spellBar);
                    }, isNewSpell, null, spellBar.Depth <= selectedSpellBarIndex, i);
                }
            }

            // Called after all buttons exist, so it sees the final button set.
            spellBar.Initialize();
        }

        /// <summary>
        /// Searches the category tree depth-first and stops at the first recipe name found in
        /// newSpells. A category with children is judged only by its children, and its own Recipes
        /// list is not checked.
        /// </summary>
        private bool DoesCategoryHaveNewRecipe(CraftingCategory category)
        {
            bool hasNewRecipe = false;

            if (category.HasChildren)
            {
                foreach (CraftingCategory childCategory in category.Children)
                {
                    hasNewRecipe = DoesCategoryHaveNewRecipe(childCategory);
                    if (hasNewRecipe) break;
                }
            }
            else if (category.HasRecipes)
            {
                foreach (Recipe recipe in category.Recipes)
                {
                    if (newSpells.Contains(recipe.name))
                    {
                        hasNewRecipe = true;
                        break;
                    }
                }
            }

            return hasNewRecipe;
        }

        /// <summary>
        /// Adds a button for each discovered recipe in this bar's category. Recipes without an
        /// InventoryItem are logged and skipped, since the button icon comes from that item's
        /// sprite. Recipe bars hide their label; MoveSpellBarFocusUp shows labels only for category
        /// bars.
        /// </summary>
        private void SetupSpellBar(SpellBar spellBar)
        {
            int index = 0;
            foreach (Recipe child in spellBar.CraftingCategory.Recipes)
            {
                Recipe recipe = child;
                InventoryItem item = recipe.GetComponent<InventoryItem>();
                Spell spell = recipe.GetComponent<Spell>();

                if (recipe == null)
                {
                    Debug.LogError($"Skipping over button for recipe: {recipe} because the recipe is null.");
                    continue;
                }

                if (item == null)
                {
                    Debug.LogError($"Skipping over button for recipe: {recipe} because it doesn't have an inventory item component to get its icon from.");
                    continue;
                }
                if(Player.Instance.Character.DiscoveredRecipes.Contains(recipe.name))
                {
                    bool isNewSpell = newSpells.Contains(recipe.name);
                    spellBar.CreateButton(item.Sprite, 
                    () => 
                    {
                        ShowSpellCard(recipe);
                    }, null, () =>
                    {
                        StartCrafting(recipe);
                        SpellCard.SetSpellCardValues(recipe);
                    }, () =>
                    {
                        HideSpellCard(spell);
                        MoveSpellBarFocusDown(spellBar);
                    }, () =>
                    {
                        HideSpellCard(spell);
                        MoveSpellBarFocusDown(spellBar);
                    }, isNewSpell, recipe, spellBar.Depth <= selectedSpellBarIndex);
                    index++;
                }
                
            }
            spellBar.Initialize();

            spellBar.HideLabel();
        }

        /// <summary>
        /// Pushes the bar and fills it from the category, or from the top-level categories when the
        /// category is null, as it is for the root. Its x is CraftingSpacingX * (Count - 1) after
        /// the push, so the first bar sits at 0 and the second one spacing step to the right.
        /// </summary>
        public void ShowSpellBar(SpellBar spellBar, CraftingCategory craftingCategory)
        {
            // The bar that was on top gets its submenu arrow shown, pointing at the button that
            // opened this bar.
            if (spellBarStack.Count != 0)
            {
                SpellBar lastSpellBar = spellBarStack[spellBarStack.Count - 1];
                lastSpellBar.SubMenuArrow.gameObject.SetActive(true);
                StartCoroutine(MoveArrow(lastSpellBar));
            }

            if (craftingCategory != null)
            {
                spellBar.CraftingCategory = craftingCategory;
                
                if (craftingCategory.HasRecipes)
                {
                    SetupSpellBar(spellBar);
                }
                else
                {
                    SetupCategoryBar(spellBar, craftingCategory.Children);
                }
            }
            else
            {
                SetupCategoryBar(spellBar, Engine.Instance.CraftingData.CraftingCategories);
            }

            spellBarStack.Add(spellBar);
            spellBar.gameObject.SetActive(true);

            spellBar.RectTransform.anchoredPosition = new Vector2(
                Engine.Instance.UISettings.CraftingSpacingX * (spellBarStack.Count - 1),
                Engine.Instance.UISettings.CraftingSpacingY
            );
            spellBar.SnapToFirstButton();
            spellBar.SetScrollIndicators();
            spellBar.UpdateButtonViews();

            StartCoroutine(MoveArrow(spellBar));
        }

        /// <summary>
        /// Tweens a bar's submenu arrow to its selected button; a null bar means the focused one.
        /// With check set, it waits until the bar is active in the hierarchy and then two more
        /// frames, so button positions have settled before they are read.
        /// </summary>
        private IEnumerator MoveArrow(SpellBar spellbar = null, bool check = true)
        {
            if (check)
            {
                if (spellbar == null)
                {
                    spellbar = spellBarStack[selectedSpellBarIndex];
                }
                while (spellbar != null && !spellbar.gameObject.activeInHierarchy)
                {
                    yield return 0;
                }
                yield return 0;
                yield return 0;
                if (spellbar == null)
                {
                    yield break;
                }
            }

            if (spellbar == null)
            {
                spellbar = spellBarStack[selectedSpellBarIndex];
            }
            // The target is what SwitchToRectTransform gives for the selected button against the
            // arrow, pushed 105 units to the right.
            Vector2 target = spellbar.GetButtonRectTransform(spellbar.SelectedIndex).SwitchToRectTransform(spellbar.SubMenuArrow) + new Vector2(105, 0);
            // SetUpdate(true) makes the tween ignore Unity's time scale, so it still runs while
            // GainFocus has the game paused.
            DOTween.To(() => spellbar.SubMenuArrow.anchoredPosition, x => spellbar.SubMenuArrow.anchoredPosition = x, target, 0.15f)
                .SetEase(Ease.OutBack).SetUpdate(true);

            yield return true;
        }

        /// <summary>
        /// Clears, deactivates and pops the bar, then hides the arrow of the new top bar. At least
        /// one bar must remain on the stack, or the last line indexes out of range.
        /// </summary>
        private void HideSpellBar(SpellBar spellBar)
        {
            spellBar.Reset();
            spellBar.Clear();
            spellBar.gameObject.SetActive(false);
            spellBarStack.Remove(spellBar);

            spellBarStack[spellBarStack.Count - 1].SubMenuArrow.gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves input focus to the given bar, looked up by its position on the stack. The confirm
        /// sound plays only if the bar is active in the hierarchy.
        /// </summary>
        private void MoveSpellBarFocusUp(SpellBar spellBar)
        {
            selectedSpellBarIndex = spellBarStack.IndexOf(spellBar);
            spellBar.SelectByIndex();

            if (spellBar.IsCategory)
            {
                spellBar.ShowLabel();
                spellBar.SetLabel();
            }

            if (selectedSpellBarIndex == -1)
            {
                Debug.LogError("Trying to move focus to a spell bar that's not in the stack");
                return;
            }

            if (spellBar.gameObject.activeInHierarchy)
            {
                WytchAudio.PostEvent("Play_sfx_ui_confirm", gameObject);
            }
        }

        /// <summary>
        /// Steps focus one column back. With a stack of [root, sub, recipes] and index 2, the
        /// recipes bar is removed, the index becomes 1 and the sub bar is restored. The index must
        /// be at least 1 on entry.
        /// </summary>
        private void MoveSpellBarFocusDown(SpellBar spellBar)
        {
            spellBarStack[selectedSpellBarIndex].HideLabel();
            HideSpellBar(spellBar);
            selectedSpellBarIndex--;
            spellBarStack[selectedSpellBarIndex].Restore();
        }

        /// <summary>
        /// Shows the card for a recipe and turns on the focused bar's arrow to point at it.
        /// </summary>
        private void ShowSpellCard(Recipe recipe)
        {
            StartSpellCardInit(recipe);
            spellBarStack[selectedSpellBarIndex].SubMenuArrow.gameObject.SetActive(true);
            Event_SpellCardShown.Run();
        }

        private void HideSpellCard(Spell spell)
        {
            spellBarStack[selectedSpellBarIndex].SubMenuArrow.gameObject.SetActive(false);
            SpellCard.Hide();
            Event_SpellCardHidden.Run();
        }

        /// <summary>
        /// On a successful craft, an ingredient flies to the spellbook icon and any other item
        /// flies to the item bar, and the card bounces upward. On failure, the card shakes sideways
        /// with the cancel sound. The inventory-updated event runs in both cases.
        /// </summary>
        private void StartCrafting(Recipe recipe)
        {
            if (PlayerCharacter.Instance.StartCraft(recipe))
            {
                if (recipe.InventoryItem.IsIngredient)
                {
                    AnimateCraftedItemToSpellbook(recipe);
                }
                else
                {
                    AnimateCraftedItemToItemBar(recipe);
                }

                DOTween.Punch(() => SpellCard.RectTransform.anchoredPosition,
                    x => SpellCard.RectTransform.anchoredPosition = x, Vector2.up * 16, 0.15f, 10, 1.5f).SetUpdate(true);

                WytchAudio.PostEvent("Play_sfx_player_craft_potion", gameObject);
            }
            else
            {
                DOTween.Punch(() => SpellCard.RectTransform.anchoredPosition,
                    x => SpellCard.RectTransform.anchoredPosition = x, Vector2.right * 16, 0.15f, 20, 2).SetUpdate(true);

                WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
            }

            UIGame.Instance.Event_PlayerInventoryUpdated.Run();
        }

        /// <summary>
        /// Completing a running flight fires its OnComplete, which destroys that graphic before a
        /// new one is made.
        /// </summary>
        private void AnimateCraftedItemToSpellbook(Recipe recipe)
        {
            if (spellbookItemTweener != null && spellbookItemTweener.IsActive())
            {
                spellbookItemTweener.Complete();
            }

            InventoryItem item = recipe.gameObject.GetComponent<InventoryItem>();

            RectTransform craftedItem = Instantiate(craftedItemGraphicTemplate);
            craftedItem.SetParent(transform);
            craftedItem.localScale = Vector3.one;
            Image image = craftedItem.GetComponent<Image>();
            image.sprite = item.Sprite;
            image.preserveAspect = true;
            craftedItem.anchoredPosition = SpellCard.RectTransform.anchoredPosition;
            craftedItem.gameObject.SetActive(true);

            Canvas canvas = this.GetComponentInParent<Canvas>();
            Vector2 resolution = Vector2.zero;
            if (canvas != null)
            {
                RectTransform canvasRect = canvas.gameObject.GetComponent<RectTransform>();
                if (canvasRect != null)
                {
                    resolution = canvasRect.sizeDelta;
                }
            }

            // A world position, so this tween drives transform.position rather than
            // anchoredPosition.
            Vector3 destination = MonoBehaviourSingleton<UIManager>.Instance.GameLayer.InventoryIcon.transform.position;
            //Track this variable so we don't stack multiple tweens.
            spellbookItemTweener = DOTween.To(() => craftedItem.transform.position, x => craftedItem.transform.position = x, destination, MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.CraftedItemAnimTime).OnComplete(() =>
            {
                ClearCraftedItemElement(craftedItem);
            }).SetUpdate(true);
        }

        /// <summary>
        /// Works like AnimateCraftedItemToSpellbook, but the destination is computed in anchored
        /// coordinates from the canvas size.
        /// </summary>
        private void AnimateCraftedItemToItemBar(Recipe recipe)
        {
            if (itembarItemTweener != null && itembarItemTweener.IsActive())
            {
                itembarItemTweener.Complete();
            }

            InventoryItem item = recipe.gameObject.GetComponent<InventoryItem>();

            RectTransform craftedItem = Instantiate(craftedItemGraphicTemplate);
            craftedItem.SetParent(transform);
            craftedItem.localScale = Vector3.one;
            Image image = craftedItem.GetComponent<Image>();
            image.sprite = item.Sprite;
            image.preserveAspect = true;
            craftedItem.anchoredPosition = SpellCard.RectTransform.anchoredPosition;
            craftedItem.gameObject.SetActive(true);

            Canvas canvas = this.GetComponentInParent<Canvas>();
            Vector2 resolution = Vector2.zero;
            if (canvas != null)
            {
                RectTransform canvasRect = canvas.gameObject.GetComponent<RectTransform>();
                if (canvasRect != null)
                {
                    resolution = canvasRect.sizeDelta;
                }
            }

            // For a 1920 by 1080 canvas and a 64 by 64 image, this gives (928, -996): horizontally
            // centred, and 20 units above the bottom plus the image height.
            Vector2 destination = new Vector2(resolution.x / 2 - image.rectTransform.rect.width / 2, -resolution.y + image.rectTransform.rect.height + 20);
            //Track this variable so we don't stack multiple tweens.
            itembarItemTweener = DOTween.To(() => craftedItem.anchoredPosition, x => craftedItem.anchoredPosition = x, destination, MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.CraftedItemAnimTime).OnComplete(() =>
            {
                ClearCraftedItemElement(craftedItem);
            }).SetUpdate(true);
        }

        /// <summary>
        /// DestroyImmediate removes the graphic at once instead of at the end of the frame. Both
        /// flight tweens call this on completion.
        /// </summary>
        private void ClearCraftedItemElement(Transform craftedItem)
        {
            if (craftedItem != null && craftedItem.gameObject != null)
            {
                DestroyImmediate(craftedItem.gameObject);
            }
            craftedItem = null;
            itembarItemTweener = null;
        }

        /// <summary>
        /// Fills the inspector with the selected ingredient's name, lore and locations. It is
        /// placed one column beyond the spell card: CraftingSpacingX * (Count + 1), plus half its
        /// own width and 30.
        /// </summary>
        private void ShowInspectorCard()
        {
            InspectorCardRT.gameObject.SetActive(true);
            Entity selectedIngredient = SpellCard.GetSelectedIngredientEntity();
            InspectorCard.Setup(selectedIngredient.GetDisplayNameLocalized(), selectedIngredient.GetLoreLocalized(), selectedIngredient.Locations);
            InspectorCardRT.anchoredPosition = new Vector2(Engine.Instance.UISettings.CraftingSpacingX * (spellBarStack.Count + 1) + InspectorCardRT.rect.width / 2 + 30, Engine.Instance.UISettings.CraftingSpacingY + InspectorCardRT.rect.height / 2 + 53);
        }

        /// <summary>
        /// Besides being deactivated, the card is parked at x -1000, keeping its current y.
        /// </summary>
        private void HideInspectorCard()
        {
            InspectorCard.Clear();
            InspectorCardRT.gameObject.SetActive(false);
            InspectorCardRT.anchoredPosition = new Vector2(-1000, InspectorCardRT.anchoredPosition.y);
        }

        /// <summary>
        /// List.Remove drops only the first match and does nothing if the name is absent, so a name
        /// added twice needs two calls.
        /// </summary>
        public void RemoveNewSpell(string spellName)
        {
            newSpells.Remove(spellName);
        }

        /// <summary>
        /// Vertical movement always leaves ingredient mode and closes the inspector before the
        /// focused bar moves its selection. MoveArrow skips its frame wait because the bar is
        /// already active.
        /// </summary>
        private void UIEvent_SelectUp()
        {
            if (!IsCurrentlyInFocus())
            {
                return;
            }

            SpellCard.HideSelectionBox();
            HideInspectorCard();
            selectedSpellCard = false;
            spellBarStack[selectedSpellBarIndex].SelectPrevious();
            StartCoroutine(MoveArrow(null, false));

            WytchAudio.PlayUINavSound(gameObject);
        }

        private void UIEvent_SelectDown()
        {
            if (!IsCurrentlyInFocus())
            {
                return;
            }

            SpellCard.HideSelectionBox();
            HideInspectorCard();
            selectedSpellCard = false;
            spellBarStack[selectedSpellBarIndex].SelectNext();
            StartCoroutine(MoveArrow(null, false));

            WytchAudio.PostEvent("Play_sfx_ui_click", gameObject);
        }

        /// <summary>
        /// Does nothing on the root bar. In ingredient mode it steps left, leaving the mode from
        /// the first ingredient; otherwise it calls Back on the focused bar.
        /// </summary>
        private void UIEvent_SelectLeft()
        {
            if (!IsCurrentlyInFocus())
            {
                return;
            }

            if (selectedSpellBarIndex == 0)
            { // Don't go out of the menu
                return;
            }

            if (selectedSpellCard)
            {
                if (SpellCard.SelectedIngredientIndex == 0)
                {
                    SpellCard.HideSelectionBox();
                    HideInspectorCard();
                    selectedSpellCard = false;
                }
                else
                {
                    SpellCard.SelectIngredient(SpellCard.SelectedIngredientIndex - 1);
                    InspectorCard.Clear();
                    ShowInspectorCard();
                }
            }
            else
            {
                spellBarStack[selectedSpellBarIndex].Back();
                WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
                StartCoroutine(MoveArrow(spellBarStack[selectedSpellBarIndex], false));
            }
        }

        /// <summary>
        /// On a bar whose category has recipes, right enters ingredient selection if the card lists
        /// any ingredients. On the root bar (null category) or a category bar, it acts like Confirm
        /// on the focused bar. In ingredient mode it stops at the last ingredient.
        /// </summary>
        private void UIEvent_SelectRight()
        {
            if (!IsCurrentlyInFocus())
            {
                return;
            }

            CraftingCategory craftingCategory = spellBarStack[selectedSpellBarIndex].CraftingCategory;

            if (selectedSpellCard)
            {
                if (!SpellCard.IsLastIngredientSelected())
                {
                    SpellCard.SelectIngredient(SpellCard.SelectedIngredientIndex + 1);
                    InspectorCard.Clear();
                    ShowInspectorCard();
                }
            }
            else
            {
                if (craftingCategory != null && craftingCategory.Recipes.Count > 0)
                {
                    if (SpellCard.IsIngredients())
                    {
                        selectedSpellCard = true;
                        SpellCard.ShowSelectionBox();
                        ShowInspectorCard();
                        SpellCard.SelectIngredient(0);
                    }
                }
                else
                {
                    spellBarStack[selectedSpellBarIndex].Confirm();
                    StartCoroutine(MoveArrow(spellBarStack[selectedSpellBarIndex], false));
                }
            }
        }

        private void UIEvent_Confirm()
        {
            if (!IsCurrentlyInFocus())
            {
                return;
            }

            // Check if this is the first time the menu was opened when viewing a crafting station 
            if (OpenedCraftingStation)
            {
                OpenedCraftingStation = false;
                return;
            }

            spellBarStack[selectedSpellBarIndex].Confirm();
            // No bar argument, so the arrow follows whichever bar is focused after Confirm's
            // callbacks have run.
            StartCoroutine(MoveArrow());
        }

        private void UIEvent_Cancel()
        {
        }

        /// <summary>
        /// Same steps as UIEvent_SelectLeft, without the cancel sound.
        /// </summary>
        private void MenuExit()
        {
            if (!IsCurrentlyInFocus())
            {
                return;
            }

            if (selectedSpellBarIndex == 0)
            { // Don't go out of the menu
                return;
            }

            if (selectedSpellCard)
            {
                if (SpellCard.SelectedIngredientIndex == 0)
                {
                    SpellCard.HideSelectionBox();
                    HideInspectorCard();
                    selectedSpellCard = false;
                }
                else
                {
                    SpellCard.SelectIngredient(SpellCard.SelectedIngredientIndex - 1);
                    InspectorCard.Clear();
                    ShowInspectorCard();
                }
            }
            else
            {
                spellBarStack[selectedSpellBarIndex].Back();
                StartCoroutine(MoveArrow(spellBarStack[selectedSpellBarIndex], false));
            }
        }

        private void UICraftingEvent_ToggleCrafting()
        {
        }

        private void UIEvent_Exit()
        {
            UIEvent_Cancel();
        }

        /// <summary>
        /// Builds the bars on first show if Start had none to show, then always rebuilds them so
        /// new recipes and new-spell flags appear.
        /// </summary>
        public override void Show()
        {
            base.Show();

            if (!initialized && Player.Instance.Character.DiscoveredRecipes.Count > 0)
            {
                ShowSpellBars();
            }

            UICraftingEvent_Rebuild();
            
            Event_CraftingMenuOpened.Run();
        }

        /// <summary>
        /// Shows the menu, pauses the game and fades the overlay in over 0.4 seconds. A running
        /// fade is killed without completing, so the new fade starts from the current colour.
        /// </summary>
        public override void GainFocus()
        {
            base.GainFocus();
            Show();

            MonoBehaviourSingleton<Engine>.Instance.Event_GamePaused.Run();
            MonoBehaviourSingleton<Engine>.Instance.Event_UnfocusCamera.Run(false);

            if (overlayTweener != null && overlayTweener.IsInitialized())
            {
                overlayTweener.Kill(false);
            }
            overlayTweener = DOTween.To(() => Overlay.color, x => Overlay.color = x, MonoBehaviourSingleton<Engine>.Instance.UISettings.OverlayOnColor, 0.4f).SetUpdate(true);
        }

        /// <summary>
        /// Hides the spellbook view and info windows at once, but Hide is called only when the
        /// overlay fade-out completes.
        /// </summary>
        public override void LoseFocus()
        {
            base.LoseFocus();

            OpenedCraftingStation = false;
            SpellBookOpen.SetActive(false);
            SpellBookControlPrompt.SetActive(false);
            SpellBookClosed.SetActive(true);
            SpellBars.gameObject.SetActive(false);
            InfoWindows.gameObject.SetActive(false);

            MonoBehaviourSingleton<Engine>.Instance.Event_FocusCamera.Run(false);

            if (overlayTweener != null && overlayTweener.IsInitialized())
            {
                overlayTweener.Kill(false);
            }
            overlayTweener = DOTween.To(() => Overlay.color, x => Overlay.color = x, MonoBehaviourSingleton<Engine>.Instance.UISettings.OverlayOffColor, 0.4f).SetUpdate(true).OnComplete(Hide);
        }

        public override void Hide()
        {
            // Cleared so the next focus change does not act on the finished fade tween.
            overlayTweener = null;
            base.Hide();
        }

        private void PlayerEvent_RecipeLearned(string recipeName)
        {
        
            newSpells.Add(recipeName);
        }

        /// <summary>
        /// Refills every open bar from its stored category, with null meaning the root list. The
        /// category is read before Clear and written back afterwards, so the bar keeps it whatever
        /// Clear does to it. A visible spell card is then refreshed with its current recipe.
        /// </summary>
        private void UICraftingEvent_Rebuild()
        {
            foreach (SpellBar spellBar in spellBarStack)
            {
                CraftingCategory category = spellBar.CraftingCategory;
                spellBar.Clear();

                if (category != null)
                {
                    spellBar.CraftingCategory = category;
                    if (category.HasRecipes)
                    {
                        SetupSpellBar(spellBar);
                    }
                    else
                    {
                        SetupCategoryBar(spellBar, category.Children);
                    }
                }
                else
                {
                    SetupCategoryBar(spellBar, Engine.Instance.CraftingData.CraftingCategories);
                }

                spellBar.UpdateButtonViews();
            }

            if (SpellCard.isActiveAndEnabled && SpellCard.CurrentRecipe != null)
            {
                SpellCard.SetSpellCardValues(SpellCard.CurrentRecipe);
            }
        }
    }
}
