/*
 * Runs the crafting menu. It builds one navigable list from the spell and reagent icon grids and
 * fills those icons from the configured recipe lists, based on which recipes the player has
 * discovered and can afford. It also shows the selected recipe's details, its ingredients and
 * where each ingredient is found. Crafting is a hold action: craft-down starts a timer that Update
 * advances in unscaled time and winds back at double speed after release. Reaching full progress
 * calls OnCraft, which hands the recipe to the player character and plays an icon animation whose
 * completion rebuilds the menu. Most input handlers ignore input while the layer lacks focus, a
 * craft is held or that animation is running.
 */
using DG.Tweening;
using MBEvents;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    /// <summary>
    /// A UI layer whose single live instance is kept in Instance. Navigation, inspector and
    /// crafting code all read the shared selectedIndex and currentSelection fields.
    /// </summary>
    public class UICraftingNew : UILayer
    {
        //MBEvents
        public static MBEvent Event_CraftingMenuOpened { get; } = new MBEvent();
        /// <summary>
        /// Static events belong to the type rather than an instance, so Awake subscribes the toggle
        /// and craft-down/up handlers only on the object that becomes Instance.
        /// </summary>
        public static MBEvent Event_ToggleCrafting { get; } = new MBEvent();
        public static MBEvent Event_OnCraftDown { get; } = new MBEvent();
        public static MBEvent Event_OnCraftUp { get; } = new MBEvent();
        public static MBEvent Event_GoToInventory { get; } = new MBEvent();
        public static MBEvent Event_GoToJournal { get; } = new MBEvent();

        public UIBook UIBook;

        //UI Elements
        public List<CraftingItemIconDisplay> spellElements;
        public List<CraftingItemIconDisplay> reagentElements;
        /// <summary>
        /// One row of universalList holds 6 spell icons followed by 5 reagent icons. Stepping up or
        /// down by universalColumnNum (11) therefore lands in the same column of the neighbouring
        /// row.
        /// </summary>
        int spellColumnNum = 6;
        int reagentColumnNum = 5;
        private int universalColumnNum { get { return spellColumnNum + reagentColumnNum; } }


        private Inventory playerInventory;
        private Inventory playerHiddenInventory;
        private Inventory playerToolInventory;
        private List<Inventory> inventories;

        public IconDisplay InspectorPanel;
        public AudioSource CraftingSound;
        public float CraftSoundPitchMul = 1f;

        /// <summary>
        /// Filled row by row by CreateUniversalGrid. An element's index here is what the button
        /// lambdas, selectedIndex and the gamepad navigation use.
        /// </summary>
        public List<CraftingItemIconDisplay> universalList;
        public CraftingItemIconDisplay currentSelection;
        /// <summary>
        /// -1 means no selection; SetCursorPosition and UIEvent_OnCraftDown both check for it
        /// before indexing universalList.
        /// </summary>
        public int selectedIndex;
        public int ingredientIndex;
        public RectTransform CraftingPanel;
        public RectTransform CardPanel;
        public RectTransform GridPanel;
        public RectTransform spellGrid;
        public RectTransform reagentGrid;
        public Image overlay, animationOverlay;

        public RectTransform ingredientsPanel;
        public CanvasGroup ingredientsPanelCG;
        public List<IconDisplay> ingredientsSlots;

        public List<IconDisplay> locations;
        public RectTransform locationGrid;
        public CanvasGroup locationCG;

        public MBButton ingredientSelectButton;
        public bool selectingIngredients;

        public RectTransform namePanel;
        public TextMeshProUGUI ingredientName;

        public RectTransform CardInfoPanel;
        CanvasGroup CardInfoPanelGroup;
        CanvasGroup gridPanelGroup;
        CanvasGroup cardPanelGroup;

        public MBButton craftMBButton;
        public TextMeshProUGUI craftButtonText;
        public RectTransform craftButton, craftButtonPrompt;
        public Image craftButtonFill, iconBackFill;
        public CanvasGroup craftButtonCanvasGroup;

        public RectTransform movingIcon, movingIconParent;
        public Image movingIconImage;

        public RectTransform animationPoint;
        /// <summary>
        /// crafting is true only while the craft input is held on the timed path.
        /// craftingAnimationPlaying stays true from the start of a craft animation until
        /// OnCraftAnimationComplete, and blocks navigation, cancel and new crafts.
        /// </summary>
        public bool crafting;
        public bool craftingAnimationPlaying;
        public float craftingStartTime;
        public float craftPercentage;
        /// <summary>
        /// Seconds of hold accumulated so far, clamped to 0..CraftDuration by Update. It decays
        /// after release, so a partial hold is not lost instantly.
        /// </summary>
        private float currentCraftingTime;
        /// <summary>
        /// Set by OnCraft after a completed timed craft, so the next press crafts instantly.
        /// Cleared by SetCursorPosition whenever the cursor moves with a non-zero direction.
        /// </summary>
        public bool quickCraft = false;

        private Sequence cardAnim;

        private List<GameObject> currentIngredients;
        Tween iconShake, buttonShake;
        IEnumerator errorFlash;
        public static UICraftingNew Instance { get; private set; }
        /// <summary>
        /// Only the first instance registers listeners and caches canvas groups. Any later instance
        /// runs base.Awake and nothing else, so it never reacts to input.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (Instance == null)
            {
                Instance = this;
                PlayerInput.Event_InputModeChanged.AddListener(UIEvent_InputModeChanged);
                UIManager.Instance.Event_InputSelectUp.AddListener(UIEvent_SelectUp);
                UIManager.Instance.Event_InputSelectDown.AddListener(UIEvent_SelectDown);
                UIManager.Instance.Event_InputSelectLeft.AddListener(UIEvent_SelectLeft);
                UIManager.Instance.Event_InputSelectRight.AddListener(UIEvent_SelectRight);
                UIManager.Instance.Event_InputCancel.AddListener(UIEvent_Cancel);
                UIManager.Instance.Event_InputExit.AddListener(UIEvent_Exit);
                Event_ToggleCrafting.AddListener(UICraftingEvent_ToggleCrafting);
                UIManager.Instance.Event_InputMenuShiftRightSecondary.AddListener(UIEvent_PositiveIngredientScroll);
                UIManager.Instance.Event_InputMenuShiftLeftSecondary.AddListener(UIEvent_NegativeIngredientScroll);
                Event_OnCraftDown.AddListener(UIEvent_OnCraftDown);
                Event_OnCraftUp.AddListener(UIEvent_OnCraftUp);
                ingredientSelectButton.Event_OnButtonDown.AddListener(IngridentSelectButtonDown);

                // These canvas groups are fetched once here. SetInspectorPanel relies on
                // CardInfoPanelGroup being set before the first selection.
                CardInfoPanelGroup = CardInfoPanel.GetComponent<CanvasGroup>();
                cardPanelGroup = CardPanel.GetComponent<CanvasGroup>();
                gridPanelGroup = GridPanel.GetComponent<CanvasGroup>();
                craftMBButton.Event_OnButtonDown.AddListener(UIEvent_OnCraftDown);
                craftMBButton.Event_OnButtonUp.AddListener(UIEvent_OnCraftUp);
                
                // The explicit cast expects every slot to be a CraftingIngredientIconDisplay. A
                // slot of another type throws here, and the null check only skips empty entries.
                foreach (var element in ingredientsSlots)
                {
                    var newelement = (CraftingIngredientIconDisplay)element;
                    if (newelement != null)
                    {
                        if (newelement.mbButton != null)
                        {
                            // The slot's index is looked up when clicked rather than captured now,
                            // so the handler follows the slot's current position in
                            // ingredientsSlots.
                            newelement.mbButton.Event_OnButtonDown.AddListener(() => { SelectIngredient(ingredientsSlots.IndexOf(newelement), true, Vector2.down); });
                            newelement.mbButton.Event_OnButtonEnter.AddListener(() => { newelement.SetHighlighted(true); });
                            newelement.mbButton.Event_OnButtonExit.AddListener(() => { newelement.SetHighlighted(false); });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the grid cursor to the recipe that produces the currently selected ingredient,
        /// comparing entities by reference. The first match wins; if no grid element holds that
        /// entity, the cursor stays put.
        /// </summary>
        private void IngridentSelectButtonDown()
        {
            var entity = ingredientsSlots[ingredientIndex].CurrentEntity;
            for (int i = 0; i < universalList.Count; i++)
            {
                if (universalList[i].CurrentEntity == entity)
                {
                    SetCursorPosition(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Polls every 0.01 seconds until the engine reports ready, so Unity delays the rest of
        /// Start. The loop holds no state beyond that wait.
        /// </summary>
        public IEnumerator Start()
        {
            while (!Engine.Instance.IsReady)
            {
                yield return new WaitForSeconds(0.01f);
            }
        }

        protected override void Update()
        {
            base.Update();
            if (IsCurrentlyInFocus())
            {
                // The ingredient select button is only visible when ActivateLocationPanel found a
                // location named "Craftable" for the current ingredient. Polling this input action
                // lets non-mouse input fire the same jump as a click.
                if (ingredientSelectButton.gameObject.activeInHierarchy)
                {
                    if (PlayerInput.Instance.rwPlayer.GetButtonDown(117))
                    {
                        ingredientSelectButton.Event_OnButtonDown.Run();
                    }
                }
            }
            // Runs while the craft input is held, and after release until progress has drained
            // back to zero.
            if (crafting || currentCraftingTime > 0)
            {
                if (crafting)
                {
                    // Unscaled time keeps the craft timer running no matter what Time.timeScale
                    // the pause sets.
                    currentCraftingTime += Time.unscaledDeltaTime;
                }
                else if (!crafting && craftPercentage > 0)
                {
                    // After release, progress unwinds twice as fast as it built up. Example with
                    // CraftDuration 1s: holding 0.6s gives 60%, and letting go drains it to zero
                    // in 0.3s.
                    currentCraftingTime -= Time.unscaledDeltaTime * 2;
                }
                currentCraftingTime = Mathf.Clamp(currentCraftingTime, 0, Engine.Instance.CraftingMenuSettings.CraftDuration);
                craftPercentage = Mathf.Clamp(currentCraftingTime / Engine.Instance.CraftingMenuSettings.CraftDuration, 0, 1);
                SetCraftingProgression(craftPercentage);
                // Exact comparison is reliable: once currentCraftingTime is clamped to
                // CraftDuration, the division gives exactly 1. StopCrafting must run before
                // OnCraft so the sound stops and crafting clears, and ResetCraftProgression then
                // zeroes the timer so this block stops running.
                if (craftPercentage == 1)
                {
                    StopCrafting();
                    OnCraft();
                    ResetCraftProgression();
                }
            }
            
        }

        /// <summary>
        /// Order matters: the grid must exist before recipes are assigned to its elements, and both
        /// must exist before the cursor restores the previous selectedIndex and fills the
        /// inspector.
        /// </summary>
        public override void Show()
        {
            base.Show();
            Event_CraftingMenuOpened.Run();

            CreateUniversalGrid();
            SetAvailibleRecipes();
            SetCursorPosition(selectedIndex);

        }
        /// <summary>
        /// Raises the pause event and opens the book before building the menu. It then clears every
        /// hover highlight so no stale mouse highlight shows on entry.
        /// </summary>
        public override void GainFocus()
        {
            base.GainFocus();

            Engine.Instance.Event_GamePaused.Run();
            UIBook.Show();
            Show();
            for (int i = 0; i < spellElements.Count; i++)
            {
                spellElements[i].SetHighlighted(false);
            }
            for (int i = 0; i < reagentElements.Count; i++)
            {
                reagentElements[i].SetHighlighted(false);
            }
        }
        
        public override void LoseFocus()
        {
            base.LoseFocus();
            UIBook.Hide();
            
            Hide();
        }

        /// <summary>
        /// Replacing the button events with fresh MBEvents drops every listener CreateUniversalGrid
        /// added, so the next Show can attach new ones without piling up handlers. Re-applying the
        /// cursor also resets any craft progress.
        /// </summary>
        public override void Hide()
        {
            foreach (var element in universalList)
            {
                element.mbButton.Event_OnButtonDown = new MBEvent();
                element.mbButton.Event_OnButtonEnter = new MBEvent();
                element.mbButton.Event_OnButtonExit = new MBEvent();
            }

            SetCursorPosition(selectedIndex);
            base.Hide();
        }

        private void SetCursorPositionFromMouse(int index)
        {
            SetCursorPosition(index);
        }

        /// <summary>
        /// Switching to gamepad clears mouse-hover highlights, so only the cursor's selection
        /// marker remains visible.
        /// </summary>
        private void UIEvent_InputModeChanged()
        {
            if (PlayerInput.CurrentInputMode == InputMode.Gamepad)
            {
                for (int i = 0; i < universalList.Count; i++)
                {
                    universalList[i].SetHighlighted(false);
                }
            }
        }

        /// <summary>
        /// Hover highlighting applies only to touch/mouse input; gamepad users rely on the
        /// selection marker instead. Layouts are rebuilt at once so highlight size changes show
        /// this frame.
        /// </summary>
        private void HighlightPositionFromMouse(int index)
        {
            if (PlayerInput.CurrentInputMode == InputMode.Gamepad)
            {
                return;
            }
            if (index != -1)
            {
                universalList[index].SetHighlighted(true);
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(GridPanel);
            LayoutRebuilder.ForceRebuildLayoutImmediate(CardInfoPanel);
        }

        private void UnhighlightPositionFromMouse(int index)
        {
            if(index != -1)
            {
                universalList[index].SetHighlighted(false);
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(GridPanel);
            LayoutRebuilder.ForceRebuildLayoutImmediate(CardInfoPanel);
        }

        public void ResetCurrentButton()
        {
        }

        /// <summary>
        /// Deselects the old element, zeroes craft progress and selects the new one. The first time
        /// a recipe is selected, it is recorded as viewed and its notification badge is cleared. A
        /// zero direction (used by Show, Hide and RebuildMenu) gives no punch motion, no sound and
        /// keeps quickCraft. Any directional move, including mouse clicks that pass Vector2.down,
        /// clears quickCraft.
        /// </summary>
        public void SetCursorPosition(int index, Vector2 direction = default(Vector2))
        {
            


            if (selectedIndex != -1)
            {
                universalList[selectedIndex].SetSelected(false);
            }
            

            ResetCraftProgression();
            selectedIndex = index;
            if (selectedIndex != -1)
            {
                
                    universalList[selectedIndex].SetSelected(true);
                
                
                currentSelection = universalList[selectedIndex];
                // Empty elements have no recipe, so the viewed-recipe bookkeeping is skipped for
                // them.
                if (!currentSelection.isEmpty)
                {
                    if (!Player.Instance.Character.ViewedRecipes.Contains(currentSelection.CurrentRecipe.name))
                    {
                        currentSelection.DeactivateNotification();
                        Player.Instance.Character.ViewedRecipes.Add(currentSelection.CurrentRecipe.name);
                    }
                }

                // The rotation punch scales with direction.x, so vertical moves only nudge
                // position and horizontal moves also tilt the icon.
                currentSelection.iconRectTransform.DOBlendablePunchRotation(Vector3.forward * 5 * direction.x, 0.3f, 10).SetUpdate(true);
                currentSelection.iconRectTransform.DOPunchAnchorPos(direction * 6, 0.2f, 15).SetUpdate(true);

                if (direction != Vector2.zero)
                {
                    WytchAudio.PlayUINavSound(currentSelection.gameObject);
                    quickCraft = false;
                }
                
                SetInspectorPanel(currentSelection);


            }


            LayoutRebuilder.ForceRebuildLayoutImmediate(GridPanel);
            LayoutRebuilder.ForceRebuildLayoutImmediate(CardInfoPanel);
        }

        /// <summary>
        /// Builds universalList row by row. Integer division sets the row count, and each row
        /// appends the next 6 spells then the next 5 reagents. Example: 18 spell elements gives 3
        /// rows, using reagent indices 0 to 14, for a list of 33 entries. Spells past the last full
        /// row are not added, and reagentElements must hold at least rows × 5 entries.
        /// </summary>
        public void CreateUniversalGrid()
        {
            int sum = spellElements.Count / spellColumnNum;
            
            int count = 0;

            for (int i = 0; i < sum; ++i)
            {
                for (int j = spellColumnNum * i; j < spellColumnNum * i + spellColumnNum; j++)
                {
                    

                    // The closure needs its own copy: capturing count directly would make every
                    // handler see its final value after the loops finish.
                    int counter = count;
                    spellElements[j].mbButton.Event_OnButtonDown.AddListener(() => {
                        SetCursorPosition(counter, Vector2.down);
                    });
                    spellElements[j].mbButton.Event_OnButtonEnter.AddListener(() => {
                        HighlightPositionFromMouse(counter);
                    });
                    spellElements[j].mbButton.Event_OnButtonExit.AddListener(() => {
                        UnhighlightPositionFromMouse(counter);
                    });




                    universalList.Add(spellElements[j]);
                    count++;
                }
                for (int j = reagentColumnNum * i; j < reagentColumnNum * i + reagentColumnNum; j++)
                {
                    int counter = count;
                    reagentElements[j].mbButton.Event_OnButtonDown.AddListener(() => {
                        SetCursorPosition(counter, Vector2.down);
                    });
                    reagentElements[j].mbButton.Event_OnButtonEnter.AddListener(() => {
                        HighlightPositionFromMouse(counter);
                    });
                    reagentElements[j].mbButton.Event_OnButtonExit.AddListener(() => {
                        UnhighlightPositionFromMouse(counter);
                    });

                    universalList.Add(reagentElements[j]);
                    count++;
                }
                
            }
        }

        /// <summary>
        /// Pairs the configured spell and reagent recipe lists with the icon lists by position. An
        /// element with no recipe, or a null one, is disabled. An undiscovered recipe is set as not
        /// craftable and shown in its default look. A discovered recipe gets a notification if not
        /// yet viewed, and a craftable flag from whether the player's inventories hold its
        /// ingredients.
        /// </summary>
        public void SetAvailibleRecipes()
        {
            List<Recipe> spells = Engine.Instance.CraftingMenuSettings.Spells;
            int currentSpell = 0;
            List<Recipe> reagents = Engine.Instance.CraftingMenuSettings.Reagents;
            int currentReagent = 0;
            foreach (CraftingItemIconDisplay element in spellElements)
            {
                if (currentSpell < spells.Count)
                {
                    Recipe recipe = spells[currentSpell];
                    if (recipe != null)
                    {
                        if (Player.Instance.Character.DiscoveredRecipes.Contains(recipe.name))
                        {
                            if (!Player.Instance.Character.ViewedRecipes.Contains(recipe.name))
                            {
                                element.ActivateNotification();
                            }
                                
                            if (InventoryManager.Instance.HasIngredientsForRecipe(PlayerCharacter.Instance.playerInventories, recipe))
                            {
                                element.SetValues(recipe, true);
                            }
                            else
                            {
                                element.SetValues(recipe, false);
                            }
                        }
                        else
                        {
                            element.SetValues(recipe, false);
                            element.SetDefaultDisplay();
                        }
                    }
                    else
                    {
                        element.DisableElement();
                    }
                }
                else
                {
                    element.DisableElement();
                }
                currentSpell++;
            }

            foreach (CraftingItemIconDisplay element in reagentElements)
            {
                if (currentReagent < reagents.Count)
                {
                    Recipe recipe = reagents[currentReagent];
                    if (recipe != null)
                    {
                        if (Player.Instance.Character.DiscoveredRecipes.Contains(recipe.name))
                        {
                            if (!Player.Instance.Character.ViewedRecipes.Contains(recipe.name))
                            {
                                element.ActivateNotification();
                            }
                            if (InventoryManager.Instance.HasIngredientsForRecipe(PlayerCharacter.Instance.playerInventories, recipe))
                            {
                                element.SetValues(recipe, true);
                            }
                            else
                            {
                                element.SetValues(recipe, false);
                            }
                        }
                        else
                        {
                            element.SetValues(recipe, false);
                            element.SetDefaultDisplay();
                        }
                    }
                    else
                    {
                        element.DisableElement();
                    }
                }
                else
                {
                    element.DisableElement();
                }
                currentReagent++;
            }
        }

        /// <summary>
        /// Reset every icon, re-evaluate discovery and affordability, then reselect with zero
        /// direction. This refreshes the inspector and ingredient counts after a craft without
        /// moving the cursor or clearing quickCraft.
        /// </summary>
        public void RebuildMenu()
        {
            foreach(CraftingItemIconDisplay element in universalList)
            {
                element.ResetIcon();
            }
            SetAvailibleRecipes();
            SetCursorPosition(selectedIndex);
        }

        /// <summary>
        /// A discovered recipe shows its entity, ingredients and craft button. When the ingredients
        /// are missing, the button is dimmed to 0.7 alpha and its prompt hidden. An undiscovered
        /// recipe shows localized placeholder text and icon, and hides the ingredients and craft
        /// button.
        /// </summary>
        public void SetInspectorPanel(CraftingItemIconDisplay element)
        {
            if (Player.Instance.Character.DiscoveredRecipes.Contains(element.CurrentRecipe.name))
            {

                InspectorPanel.SetValues(element.CurrentEntity);
                ingredientsPanelCG.alpha = 1;
                craftButton.gameObject.SetActive(true);
                SetIngredients(element.CurrentRecipe);

                if (!InventoryManager.Instance.HasIngredientsForRecipe(PlayerCharacter.Instance.playerInventories, element.CurrentRecipe))
                {
                    craftButtonCanvasGroup.alpha = 0.7f;
                    craftButtonPrompt.gameObject.SetActive(false);
                }
                else
                {
                    craftButtonCanvasGroup.alpha = 1f;
                    craftButtonPrompt.gameObject.SetActive(true);
                }
            }
            else
            {
                InspectorPanel.SetCustomDisplay(
                    Engine.Instance.CraftingMenuSettings.UnkownRecipeNameText.TranslateAndAddToTerms("UI"), 
                    Engine.Instance.CraftingMenuSettings.UnkownRecipeDescriptionText.TranslateAndAddToTerms("UI"), 
                    Engine.Instance.CraftingMenuSettings.UnknownRecipeIcon);
                ingredientsPanelCG.alpha = 0;
                craftButton.gameObject.SetActive(false);

            }
            // Killing the previous sequence lets rapid navigation restart the card animation: the
            // card moves to x = -50, turns invisible, then slides to 0 while fading in over 0.25s
            // in unscaled time.
            cardAnim.Kill();
            Vector2 spawnPosition = CardInfoPanel.anchoredPosition;
            spawnPosition.x = -50;
            CardInfoPanel.anchoredPosition = spawnPosition;

            CardInfoPanelGroup.alpha = 0;


            cardAnim = DOTween.Sequence();
            cardAnim.SetUpdate(true);
            // Touch and mouse input get an extra 0.2s delay before the card slides in.
            if (PlayerInput.CurrentInputMode.IsTouchOrMouse())
            {
                cardAnim.AppendInterval(0.2f);
            }
            cardAnim.Append(CardInfoPanel.DOAnchorPosX(0, 0.25f, false));
            cardAnim.Join(CardInfoPanelGroup.DOFade(1, 0.25f));
            cardAnim.Play();

            // Every selection change leaves ingredient selection mode, hiding the name and
            // location panels.
            ActivateIngredientSelection(false);
        }

        /// <summary>
        /// Builds a list of distinct ingredients in first-appearance order, then counts how often
        /// each appears in RequiredIngredients to get the amount needed. Example: [A, A, B] gives
        /// slots A (needed 2) and B (needed 1). The owned amount is summed by item name across all
        /// player inventories. Slots past the distinct count stay inactive.
        /// </summary>
        public void SetIngredients(Recipe recipe)
        {
            currentIngredients = new List<GameObject>();
            foreach (GameObject item in recipe.RequiredIngredients)
            {
                if (!currentIngredients.Contains(item))
                {
                    currentIngredients.Add(item);
                }
            }
            int count = 0;
            foreach (CraftingIngredientIconDisplay element in ingredientsSlots)
            {
                element.ResetIcon();
                element.gameObject.SetActive(false);
                // Equivalent to count < currentIngredients.Count; count only advances when a slot
                // is filled.
                if ((count + 1) <= currentIngredients.Count)
                {
                    InventoryItem item = currentIngredients[count].GetComponent<InventoryItem>();
                    int needed = 0;
                    foreach (GameObject gameObjectItem in recipe.RequiredIngredients)
                    {
                        if (item.gameObject == gameObjectItem)
                        {
                            needed++;
                        }
                    }
                    int numberOfItem = PlayerCharacter.Instance.playerInventories.Sum(inventory => InventoryManager.Instance.GetItemCountByName(inventory, item.name));

                    element.gameObject.SetActive(true);
                    element.SetDefaultDisplay();
                    element.SetValues(item, numberOfItem, needed);
                    count++;
                }
            }
        }

        /// <summary>
        /// Activation is refused for an empty selection or an undiscovered recipe. Deactivation
        /// proceeds for any non-empty selection. Both paths reset the ingredient index to 0 and
        /// clear slot highlights.
        /// </summary>
        public void ActivateIngredientSelection(bool activate)
        {
            if (currentSelection.isEmpty || (activate && !Player.Instance.Character.DiscoveredRecipes.Contains(currentSelection.CurrentRecipe.name)))
            {
                return;
            }
            ingredientIndex = 0;
            foreach (IconDisplay slot in ingredientsSlots)
            {
                slot.SetSelected(false);
            }


            if (activate)
            {
                SelectIngredient(0, true, Vector2.down);
                selectingIngredients = true;
            }
            else
            {
                selectingIngredients = false;
                ingredientName.text = "";
                namePanel.gameObject.SetActive(false);
                ActivateLocationPanel(false);
            }
        }

        /// <summary>
        /// Only the canvas group alpha hides the panel; deactivating leaves the location slots'
        /// active state as it was. When activating, entity must be non-null. The select button is
        /// hidden first and shown again only if one of the entity's locations has the display name
        /// "Craftable".
        /// </summary>
        public void ActivateLocationPanel(bool activate, Entity entity = null)
        {
            if (activate)
            {
                locationCG.alpha = 1;
            }
            else
            {
                locationCG.alpha = 0;
            }
            
            ingredientSelectButton.gameObject.SetActive(false);
            if (activate)
            {
                int count = 0;
                foreach (IconDisplay element in locations)
                {
                    element.gameObject.SetActive(false);
                    // Each of the entity's locations fills the next slot in order; slots beyond
                    // the entity's location count stay inactive.
                    if ((count + 1) <= entity.Locations.Count)
                    {
                        Location location = entity.Locations[count];
                        if (location.DisplayName == "Craftable")
                        {
                            ingredientSelectButton.gameObject.SetActive(true);
                        }
                        element.gameObject.SetActive(true);
                            element.SetText(location.GetDisplayNameLocalized());
                            element.SetImage(location.Icon);
                    }
                    count++;
                }
            }
        }

        /// <summary>
        /// The settings curve shapes the fill amount and shrink, while sound pitch follows raw
        /// progression linearly. Example with CraftSoundPitchMul 1 at progress 0.5: pitch is 1.5.
        /// At curve value 1, the button and icon scale to 0.9.
        /// </summary>
        public void SetCraftingProgression(float progression)
        {
            float v = Engine.Instance.CraftingMenuSettings.craftingCurve.Evaluate(progression);
            CraftingSound.pitch = 1 + (CraftSoundPitchMul * progression);
            craftButtonFill.fillAmount = v;
            iconBackFill.fillAmount = v;
            craftButton.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.9f, v);
            // This uses Unity's implicit bool check on the component, which skips the icon update
            // when no element is selected.
            if (currentSelection)
            { 
                currentSelection.SetFillAmount(v);
                currentSelection.iconRectTransform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.9f, v);
            }
        }

        public void ResetCraftProgression()
        {
            currentCraftingTime = 0f;
            SetCraftingProgression(0);
        }

        /// <summary>
        /// Plays the feedback punches, hands the recipe to the player character, and arms
        /// quickCraft so the next press crafts at once, then starts the full item-get animation.
        /// </summary>
        public void OnCraft()
        {
            WytchAudio.PostEvent("Play_sfx_ui_craft", this.gameObject);
            currentSelection.iconRectTransform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 10).SetUpdate(true);
            craftButton.DOPunchScale(Vector3.one * 0.1f, 0.3f, 10).SetUpdate(true);
            CardPanel.DOPunchScale(Vector3.one * -0.05f, 0.3f, 10).SetUpdate(true);
            Player.Instance.Character.OnCraft(currentSelection.CurrentRecipe);
            quickCraft = true;
            OnCraftAnimation();
        }

        /// <summary>
        /// Same craft as OnCraft but with a lighter response: no card panel punch, quickCraft left
        /// as it is, and the shorter animation.
        /// </summary>
        public void StartQuickCrafting()
        {
            WytchAudio.PostEvent("Play_sfx_ui_craft", this.gameObject);
            currentSelection.iconRectTransform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 10).SetUpdate(true);
            craftButton.DOPunchScale(Vector3.one * 0.1f, 0.3f, 10).SetUpdate(true);
            Player.Instance.Character.OnCraft(currentSelection.CurrentRecipe);
            OnQuickCraftAnimation();
        }

        /// <summary>
        /// The moving icon is reparented to this layer so it can travel across panels. In the first
        /// half of the animation it grows to 1.5× while the overlay fades to 0.6 over 0.3s. In the
        /// second half it shrinks to 0.5× while moving toward animationPoint, and the overlay fades
        /// out over the last 20%. Example with a 1s length: grow 0–0.5s, shrink and move 0.5–1s,
        /// fade 0.8–1s.
        /// </summary>
        public void OnCraftAnimation()
        {
            var time = Engine.Instance.CraftingMenuSettings.ItemGetAnimationLength;
            craftingAnimationPlaying = true;
            movingIcon.gameObject.SetActive(true);
            InspectorPanel.displayIcon.gameObject.SetActive(false);
            movingIconImage.sprite = currentSelection.displayIcon.sprite;
            movingIcon.transform.SetParent(this.transform);
            Sequence seq = DOTween.Sequence();
            seq.SetUpdate(true);
            seq.Append(movingIcon.DOScale(1.5f, time / 2));
            seq.Join(animationOverlay.DOFade(0.6f, 0.3f));
            seq.Append(movingIcon.DOScale(0.5f, time / 2));
            seq.Join(movingIcon.DOMove(animationPoint.anchoredPosition, time / 2));
            seq.Insert(time * 0.8f, animationOverlay.DOFade(0f, time * 0.2f));
            seq.Play().OnComplete(OnCraftAnimationComplete);
        }

        /// <summary>
        /// A single phase: shrink and move together over QuickItemGetAnimationLength, with the same
        /// overlay fade-out during the final 20%.
        /// </summary>
        public void OnQuickCraftAnimation()
        {
            var time = Engine.Instance.CraftingMenuSettings.QuickItemGetAnimationLength;
            craftingAnimationPlaying = true;
            movingIcon.gameObject.SetActive(true);
            InspectorPanel.displayIcon.gameObject.SetActive(false);
            movingIconImage.sprite = currentSelection.displayIcon.sprite;
            movingIcon.transform.SetParent(this.transform);
            Sequence seq = DOTween.Sequence();
            seq.SetUpdate(true);
            seq.Append(movingIcon.DOScale(0.5f, time));
            seq.Join(movingIcon.DOMove(animationPoint.anchoredPosition, time));
            seq.Insert(time * 0.8f, animationOverlay.DOFade(0f, time * 0.2f));
            seq.Play().OnComplete(OnCraftAnimationComplete);
        }

        /// <summary>
        /// Puts the icon back under its parent at rest and restores the inspector icon, then
        /// rebuilds the menu. craftingAnimationPlaying clears last, so input stays blocked until
        /// counts and craftable flags are refreshed.
        /// </summary>
        public void OnCraftAnimationComplete()
        {
            movingIcon.transform.SetParent(movingIconParent);
            movingIcon.anchoredPosition = Vector2.zero;
            movingIcon.localScale = Vector3.one;
            movingIcon.gameObject.SetActive(false);
            InspectorPanel.displayIcon.gameObject.SetActive(true);
            RebuildMenu();
            craftingAnimationPlaying = false;
        }

        /// <summary>
        /// Completing earlier shakes snaps the button and icon back to rest before new punches
        /// start, so repeated failures don't leave them offset. Any running flash coroutine is
        /// stopped and a fresh one started.
        /// </summary>
        public void OnCannotCraft()
        {
            buttonShake.Complete();
            iconShake.Complete();
            if (errorFlash != null)
                StopCoroutine(errorFlash);
            errorFlash = PanelScreenFlash();
            buttonShake.Kill();
            iconShake.Kill();
            WytchAudio.PostEvent("Play_sfx_ui_invalid", this.gameObject);
            buttonShake = craftButton.DOPunchAnchorPos(Vector2.right * 5, 0.3f, 25, 1f).SetUpdate(true);
            iconShake = currentSelection.iconRectTransform.DOPunchAnchorPos(Vector2.right * 4, 0.3f, 15, 1f).SetUpdate(true);
            StartCoroutine(errorFlash);
        }

        /// <summary>
        /// Waits ErrorFlashDuration seconds of unscaled time, yielding once per frame.
        /// </summary>
        public IEnumerator PanelScreenFlash()
        {
            float elapsedTime = 0f;
            while (elapsedTime < Engine.Instance.CraftingMenuSettings.ErrorFlashDuration)
            {
                elapsedTime += Time.unscaledDeltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Wraps the index around the distinct ingredient list. Example with 3 ingredients: index 2
        /// + 1 becomes 0, and 0 - 1 becomes 2.
        /// </summary>
        public void ScrollIngredientSelection(int value, Vector2 direction = default(Vector2))
        {
            ingredientIndex += value;
            if (ingredientIndex > currentIngredients.Count - 1)
            {
                ingredientIndex = 0;
            }
            if (ingredientIndex < 0)
            {
                ingredientIndex = currentIngredients.Count - 1;
            }

            SelectIngredient(ingredientIndex, true, direction);

            LayoutRebuilder.ForceRebuildLayoutImmediate(CardInfoPanel);
        }


        /// <summary>
        /// Repeated presses while already held do not restart the sound or the start time.
        /// </summary>
        public void StartCrafting()
        {
            if (!crafting)
            {
                CraftingSound.Play();
                crafting = true;
                craftingStartTime = Time.unscaledTime;
            }
        }

        /// <summary>
        /// Progress is left where it was; Update then drains it back down at double speed.
        /// </summary>
        public void StopCrafting()
        {
            if (crafting)
            {
                CraftingSound.Stop();
                crafting = false;
                SetCraftingProgression(craftPercentage);
            }
        }

        /// <summary>
        /// Only one slot stays selected: all are cleared first. The chosen slot shows its localized
        /// name, punches in the scroll direction and fills the location panel from its entity.
        /// </summary>
        public void SelectIngredient(int value, bool active, Vector2 direction = default(Vector2))
        {
            ingredientIndex = value;
            foreach (IconDisplay slot in ingredientsSlots)
            {
                slot.SetSelected(false);
            }
            ingredientsSlots[value].SetSelected(active);
            namePanel.gameObject.SetActive(true);
            ingredientName.text = ingredientsSlots[value].CurrentEntity.GetDisplayNameLocalized();
            ingredientsSlots[value].iconRectTransform.DOPunchAnchorPos(direction * 6, 0.2f, 15).SetUpdate(true);
            ingredientsSlots[value].iconRectTransform.DOBlendablePunchRotation(Vector3.forward * 5 * direction.x, 0.3f, 10).SetUpdate(true);
            ActivateLocationPanel(true, ingredientsSlots[value].CurrentEntity);
        }



        /// <summary>
        /// Both the static craft event and the craft button route here. Input is ignored without
        /// focus, during a hold or animation, or with no selection. A non-craftable or empty
        /// selection gives the shake-and-sound feedback. A craft is instant if quickCraft is armed
        /// or CraftDuration is under 0.05s, which keeps the timed path from dividing by a near-zero
        /// duration.
        /// </summary>
        public void UIEvent_OnCraftDown()
        {
            if (!IsCurrentlyInFocus() || crafting || craftingAnimationPlaying || selectedIndex == -1)
            {
                return;
            }
            if (!currentSelection.craftable || currentSelection.isEmpty)
            {
                OnCannotCraft();
                return;
            }
            if (quickCraft || Engine.Instance.CraftingMenuSettings.CraftDuration < 0.05f)
            {
                StartQuickCrafting();
            }
            else
            {
                StartCrafting();
            }
        }

        /// <summary>
        /// Releasing only stops the hold; Update decides whether progress drains or a craft already
        /// finished.
        /// </summary>
        public void UIEvent_OnCraftUp()
        {
            if (!IsCurrentlyInFocus())
            {
                return;
            }
            if (crafting)
            {
                StopCrafting();
            }
        }

        public void UIEvent_Cancel()
        {
            // Cancel and Exit behave the same: both are ignored mid-hold or mid-animation, and
            // otherwise return focus to the game.
            if (!IsCurrentlyInFocus() || crafting || craftingAnimationPlaying)
            {
                return;
            }
            WytchAudio.PostEvent("Play_sfx_ui_cancel", this.gameObject);
            UIManager.Instance.SetFocus(Focus.GAME);
        }
        public void UIEvent_Exit()
        {
            if (!IsCurrentlyInFocus() || crafting || craftingAnimationPlaying)
            {
                return;
            }
            WytchAudio.PostEvent("Play_sfx_ui_cancel", this.gameObject);
            UIManager.Instance.SetFocus(Focus.GAME);
        }

        //---- Gamepad Commands ----\\
        private void UIEvent_SelectUp()
        {
            if (!IsCurrentlyInFocus() || crafting || craftingAnimationPlaying)
            {
                return;
            }

            // Moves up one row in the same column, wrapping from the top row to the bottom.
            // Example with 33 entries: index 3 - 11 = -8, wrapped to 25. Unselectable cells are
            // skipped by continuing upward with the same wrap.
            var nextPosition = selectedIndex - universalColumnNum;
            if (nextPosition < 0)
            {
                nextPosition += universalList.Count;
            }
            while (!universalList[nextPosition].selectable)
            {
                nextPosition -= universalColumnNum;
                if (nextPosition < 0)
                {
                    nextPosition += universalList.Count;
                }
            }
            SetCursorPosition(nextPosition, Vector2.up);
        }
        private void UIEvent_SelectDown()
        {
            if (!IsCurrentlyInFocus() || crafting || craftingAnimationPlaying)
            {
                return;
            }

            // Moves down one row, wrapping from the bottom to the top. Example with 33 entries:
            // index 25 + 11 = 36, wrapped to 3. Unselectable cells are skipped the same way.
            var nextPosition = selectedIndex + universalColumnNum;
            if (nextPosition > (universalList.Count - 1))
            {
                nextPosition -= universalList.Count;
            }
            while (!universalList[nextPosition].selectable)
            {
                nextPosition += universalColumnNum;
                if (nextPosition > (universalList.Count - 1))
                {
                    nextPosition -= universalList.Count;
                }
            }
            SetCursorPosition(nextPosition, Vector2.down);
        }
        private void UIEvent_SelectLeft()
        {
            if (!IsCurrentlyInFocus() || crafting || craftingAnimationPlaying)
            {
                return;
            }
            // Steps through the flat list, so moving left from a row's first cell reaches the
            // previous row's last reagent, and index 0 wraps to the last entry.
            var nextPosition = selectedIndex - 1;
            if (nextPosition < 0)
            {
                nextPosition = universalList.Count - 1;
            }
            while (!universalList[nextPosition].selectable)
            {
                nextPosition--;
                if (nextPosition < 0)
                {
                    nextPosition = universalList.Count - 1;
                }
            }
            SetCursorPosition(nextPosition, Vector2.left);
        }

        private void UIEvent_SelectRight()
        {
            if (!IsCurrentlyInFocus() || crafting || craftingAnimationPlaying)
            {
                return;
            }
            // Steps through the flat list, so moving right from the last entry wraps to index 0;
            // unselectable cells are passed over.
            var nextPosition = selectedIndex + 1;
            if (nextPosition > (universalList.Count - 1))
            {
                nextPosition = 0;
            }
            while (!universalList[nextPosition].selectable)
            {
                nextPosition++;
                if (nextPosition > (universalList.Count - 1))
                {
                    nextPosition = 0;
                }
            }
            SetCursorPosition(nextPosition, Vector2.right);
        }

        //---- Misc Events ----\\
        private void UICraftingEvent_ToggleCrafting()
        {
            // Closes the menu only when focused and not holding a craft. Unlike Cancel, it does
            // not check craftingAnimationPlaying.
            if (!IsCurrentlyInFocus() || crafting)
            {
                return;
            }
            UIManager.Instance.SetFocus(Focus.GAME);
        }

        private void UIEvent_PositiveIngredientScroll()
        {
            if (!IsCurrentlyInFocus() || crafting || craftingAnimationPlaying)
            {
                return;
            }
            // The first shoulder press enters ingredient selection at slot 0; later presses scroll
            // forward with wrapping.
            if (!selectingIngredients)
            {
                ActivateIngredientSelection(true);
            }
            else
            {
                ScrollIngredientSelection(1, Vector2.right);
            }
        }

        private void UIEvent_NegativeIngredientScroll()
        {
            if (!IsCurrentlyInFocus() || crafting || craftingAnimationPlaying)
            {
                return;
            }
            // Mirrors the positive scroll: the first press enters selection at slot 0, later
            // presses scroll backward.
            if (!selectingIngredients)
            {
                ActivateIngredientSelection(true);
            }
            else
            {
                ScrollIngredientSelection(-1, Vector2.left);
            }
        }

        /// <summary>
        /// Adds nothing to the base controller map setup.
        /// </summary>
        public override void SetControllerMaps()
        {
            base.SetControllerMaps();
        }




    }
}
