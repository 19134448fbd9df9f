/*
 * Shows the player's sack as one of two views: an ingredients grid built from the hidden
 * inventory, and an equipment view made of hotbar slots followed by tool slots. Awake registers
 * this layer for the UIManager input events, and Start builds and wires the equipment slot
 * displays. GainFocus builds both views and shows the layer. LoseFocus hands back any held item
 * and hides the layer, and hiding destroys the ingredient icons so the next GainFocus starts from
 * an empty list. In the equipment view a cursor slot backed by cursorInventory holds a picked-up
 * item. Confirm, or a click on a slot, then stacks or swaps between the cursor and the selected
 * slot by writing new values into the owning inventories.
 */
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    public class UISack : UILayer
    {
        public static UISack Instance { get; private set; }

        public UIBook UIBook;
        public GameObject SackItemPrefab;
        public GameObject EquipmentItemPrefab;
        public RectTransform SackItemParent;
        public GridLayoutGroup gridLayoutGroup;
        public GridLayoutGroup HotbarGridLayoutGroup;
        public GridLayoutGroup EquipmentGridLayoutGroup;
        public SackInfoPanelDisplay sackSelectionInfo;
        public RectTransform viewLock;
        public RectTransform descriptionContainer;
        /// <summary>
        /// Resting anchored position of the description card, stored in Awake; AnimateCard always
        /// tweens back to this x.
        /// </summary>
        private Vector2 descriptionContainerPos;

        public Toggle equipmentToggle;
        public Toggle ingredientsToggle;

        /// <summary>
        /// Icons for the non-empty hidden-inventory slots, in slot order; the closures wired in
        /// SetupIngredients refer to items by their position in this list.
        /// </summary>
        private List<SackItemIconDisplay> ingredientItems;
        private SackItemIconDisplay selectedSackItem;
        /// <summary>
        /// Cells per row used for up/down steps in the ingredients grid; it is shrunk to the item
        /// count when there are fewer items than maxSackItemsPerRow can hold.
        /// </summary>
        private int numberSackItemsPerRow;
        private int maxSackItemsPerRow;

        [SerializeField] private Color color1;
        [SerializeField] private Color color2;
        [SerializeField] private Color color3;

        [SerializeField] private Sprite normalSprite;
        [SerializeField] private Sprite highlightedSprite;

        [Space]
        public bool equipmentShown;

        public bool pauseInput;

        [Space]
        public List<SackItemIconDisplay> equipmentItems;
        public List<SackItemIconDisplay> hotbarItems;
        public List<SackItemIconDisplay> toolInventoryItems;
        public SackItemIconDisplay cursorItem;
        /// <summary>
        /// Single-slot inventory behind cursorItem; slot 0 holds whatever item the player has
        /// picked up in the equipment view.
        /// </summary>
        public Inventory cursorInventory;
        public SackItemIconDisplay selectedEquipmentItem;
        public SackItemIconDisplay safeSlot;
        /// <summary>
        /// Number of hotbar slots, read from PlayerSettings; it is also the row width for equipment
        /// navigation.
        /// </summary>
        private int equipmentInventoryCellsInRow;

        public RectTransform hotbarParent;
        public RectTransform equipmentInventoryParent;

        public RectTransform equipmentRect;
        public RectTransform ingredientsRect;

        public RectTransform equipmentViewLock;

        public int inventoryIndex;

        [Header("Prompts")]
        public InputPromptText confirmPrompt;
        public InputPromptText denyPrompt;

        /// <summary>
        /// Running card tweens are kept so AnimateCard can kill them before starting new ones.
        /// </summary>
        private Tween fadeTween;
        private Tween moveTween;


        protected override void Awake()
        {
            if (Instance == null)
            {
                Instance = this;

                ingredientItems = new List<SackItemIconDisplay>();
                // The grid fits n cells in n*cell + (n-1)*spacing, so adding one spacing to the
                // free width gives n*(cell+spacing). Example: width 500, padding 10+10, spacing
                // 10, cell 80 gives 490/90 = 5.44, floored to 5.
                numberSackItemsPerRow = Mathf.FloorToInt((SackItemParent.rect.width - gridLayoutGroup.padding.left
                - gridLayoutGroup.padding.right + gridLayoutGroup.spacing.x) / (gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x));
                // Kept so SetupIngredients can restore the full row width after a previous fill
                // shrank it.
                maxSackItemsPerRow = numberSackItemsPerRow;

                UIManager.Instance.Event_InputSelectDown.AddListener(UIEvent_SelectDown);
                UIManager.Instance.Event_InputSelectUp.AddListener(UIEvent_SelectUp);
                UIManager.Instance.Event_InputSelectLeft.AddListener(UIEvent_SelectLeft);
                UIManager.Instance.Event_InputSelectRight.AddListener(UIEvent_SelectRight);
                UIManager.Instance.Event_InputCancel.AddListener(UIEvent_Cancel);
                UIManager.Instance.Event_InputExit.AddListener(UIEvent_Exit);
                UIManager.Instance.Event_InputConfirm.AddListener(UIEvent_Confirm);
                UIManager.Instance.Event_InputMove.AddListener(UIEvent_Move);
                UIManager.Instance.Event_InputMenuShiftLeftSecondary.AddListener(UIEvent_ToggleDisplay);
                // Both secondary shift inputs flip between the equipment and ingredient views.
                UIManager.Instance.Event_InputMenuShiftRightSecondary.AddListener(UIEvent_ToggleDisplay);

                descriptionContainerPos = descriptionContainer.anchoredPosition;
            }
        }

        protected void Start()
        {
            // This runs first so the slot displays it instantiates are already children of the two
            // parents when the loops below collect them.
            CalculateEquipmentDimensions();

            foreach (Transform t in hotbarParent.transform)
            {
                SackItemIconDisplay pgd = t.GetComponent<SackItemIconDisplay>();

                if (pgd)
                {
                    equipmentItems.Add(pgd);
                }
            }

            foreach (Transform t in equipmentInventoryParent.transform)
            {
                SackItemIconDisplay pgd = t.GetComponent<SackItemIconDisplay>();

                if (pgd)
                {
                    equipmentItems.Add(pgd);
                }
            }

            // localCount is copied per iteration so each hover closure selects its own slot index
            // instead of the final counter value.
            int counter = 0;

            foreach (SackItemIconDisplay pgd in equipmentItems)
            {
                int localCount = counter;

                pgd.mbButton.Event_OnButtonDown.AddListener(InteractWithSlot);
                pgd.mbButton.Event_OnButtonEnter.AddListener(() => SetEquipmentSelection(localCount));

                counter++;
            }

            // Assumes at least one slot was collected; with none, the index access here fails.
            selectedEquipmentItem = equipmentItems[0];
        }

        private void CalculateEquipmentDimensions()
        {
            equipmentInventoryCellsInRow = Engine.Instance.PlayerSettings.playerInventorySlots;

            // Sizes cells so that n cells plus n half-cell gaps fill the hotbar width exactly.
            // Example: width 600 and 5 slots give a cell of 80 and a spacing of 40, and 5*80 +
            // 5*40 = 600.
            float cellSize = (2 * hotbarParent.sizeDelta.x) / (3*equipmentInventoryCellsInRow);
            float spacing = cellSize / 2;

            HotbarGridLayoutGroup.cellSize = (Vector2.one * cellSize);
            HotbarGridLayoutGroup.spacing = (Vector2.one * spacing);

            // The tool grid uses the same cell and spacing as the hotbar so both rows line up
            // column by column.
            EquipmentGridLayoutGroup.cellSize = (Vector2.one * cellSize);
            EquipmentGridLayoutGroup.spacing = (Vector2.one * spacing);

            for (int i = 0; i < equipmentInventoryCellsInRow; i++)
            {
                SackItemIconDisplay pgd = Instantiate(EquipmentItemPrefab, hotbarParent).GetComponent<SackItemIconDisplay>();

                hotbarItems.Add(pgd);
            }

            // The number of tool slots comes from a separate setting; these are all laid out under
            // the tool grid parent.
            for (int i = 0; i < Engine.Instance.PlayerSettings.playerToolInventSlots; i++)
            {
                SackItemIconDisplay pgd = Instantiate(EquipmentItemPrefab, equipmentInventoryParent).GetComponent<SackItemIconDisplay>();

                toolInventoryItems.Add(pgd);
            }
        }


        public void SwitchDisplay()
        {
            // Flips the flag and turns on the matching toggle; SwitchToEquipment and
            // SwitchToIngredients set the flag explicitly as well.
            equipmentShown = !equipmentShown;

            if (equipmentShown) { equipmentToggle.isOn = true; return; }

            ingredientsToggle.isOn = true;
        }

        public void SwitchToEquipment()
        {
            equipmentShown = true;
            // Any item on the cursor is given back first so it is not left in cursorInventory
            // while the view changes.
            ReturnItem();
            sackSelectionInfo.ResetIcon();
            equipmentRect.gameObject.SetActive(true);
            ingredientsRect.gameObject.SetActive(false);

            // SetUpEquipment must run before SetEquipmentSelection so the selected slot and
            // prompts read fresh slot data.
            SetUpEquipment();
            SetEquipmentSelection(0);

            confirmPrompt.gameObject.SetActive(true);
            denyPrompt.gameObject.SetActive(false);
            confirmPrompt.SetDefaultPromptText();
            denyPrompt.SetDefaultPromptText();
            UpdatePrompts();
        }

        public void SwitchToIngredients()
        {
            equipmentShown = false;
            ReturnItem();
            sackSelectionInfo.ResetIcon();
            ingredientsRect.gameObject.SetActive(true);
            equipmentRect.gameObject.SetActive(false);

            SetIngredientSelection(0);

            confirmPrompt.gameObject.SetActive(false);
            denyPrompt.gameObject.SetActive(false);
            confirmPrompt.SetDefaultPromptText();
            denyPrompt.SetDefaultPromptText();
        }

        /// <summary>
        /// Does no per-frame work and does not call the base Update; input arrives only through the
        /// UIManager events registered in Awake.
        /// </summary>
        protected override void Update()
        {
            
        }

        private void SetUpEquipment()
        {
            Inventory inventory = PlayerCharacter.Instance.Inventory;
            PlayerToolInventory pti = PlayerCharacter.Instance.PlayerToolInventory;

            // Both inventories are initialized before their Slots are read.
            inventory.Initialize();
            pti.Initialize();

            int counter = 0;

            // Slots are copied to displays in order, with the display index matching the slot
            // position; if there are more slots than displays, the rest are logged and not shown.
            foreach (InventorySlot iIng in inventory.Slots)
            {
                if (counter >= hotbarItems.Count)
                {
                    Debug.LogWarning("Too HotBar Items: " + inventory.Slots.Count);
                    break;
                }

                hotbarItems[counter].ResetIcon();
                hotbarItems[counter].SetValues(iIng, counter);
                counter++;
            }

            int counter2 = 0;

            foreach (InventorySlot iIng in pti.Slots)
            {
                if (counter2 >= toolInventoryItems.Count)
                {
                    Debug.LogWarning("Too many inventory slots: " + pti.Slots.Count);
                    break;
                }

                toolInventoryItems[counter2].ResetIcon();
                toolInventoryItems[counter2].SetValues(iIng, counter2);
                counter2++;
            }

            cursorItem.ResetIcon();

            // The cursor display is bound to a fresh slot at index 0 of cursorInventory and hidden
            // until an item is picked up.
            InventorySlot cursorSlot = new InventorySlot(cursorInventory, 0);

            cursorItem.SetValues(cursorSlot, 0);
            ShowCursor(false);
        }

        private void SetupIngredients()
        {
            HiddenPlayerInventory hpi = PlayerCharacter.Instance.HiddenPlayerInventory;

            // Restores the full row width before counting, since an earlier call may have lowered
            // it.
            numberSackItemsPerRow = maxSackItemsPerRow;

            int counter = 0;

            foreach (InventorySlot iIng in hpi.Slots)
            {
                if (!iIng.IsEmpty)
                {
                    // counter advances only for non-empty slots, so localCount is the icon's
                    // position in ingredientItems rather than its slot index.
                    int localCount = counter;

                    SackItemIconDisplay i = Instantiate(SackItemPrefab).GetComponent<SackItemIconDisplay>();
                    i.mbButton.Event_OnButtonEnter.AddListener(() => HighlightIngredientSelectionFromCursor(localCount));
                    i.mbButton.Event_OnButtonExit.AddListener(() => UnhighlightIngredientSelectionFromCursor(localCount));
                    i.mbButton.Event_OnButtonDown.AddListener(() => SetIngredientSelection(localCount));

                    i.SetValues(iIng, 0);

                    ingredientItems.Add(i);

                    counter++;
                }
            }

            // With fewer items than a full row, the row width becomes the item count, so up/down
            // steps never go past the last item. Example: 3 items and a maximum of 5 give a row of
            // 3, and down from index 0 checks 0+3 > 2 and stays put.
            if (ingredientItems.Count < numberSackItemsPerRow)
            {
                numberSackItemsPerRow = ingredientItems.Count;
            }

            foreach (SackItemIconDisplay item in ingredientItems)
            {
                // Icons are parented only after all are created, and with worldPositionStays
                // false, so the grid lays them out in its own local space.
                item.transform.SetParent(SackItemParent, false);
            }

            // Selection runs after parenting so SnapListContainerToViewLock reads real layout
            // positions.
            if (ingredientItems.Count > 0)
            {
                SetIngredientSelection(0);
            }
        }

        /// <summary>
        /// Called from Hide; SetupIngredients appends to the list, so without this clear a second
        /// GainFocus would duplicate every icon.
        /// </summary>
        private void ClearSack()
        {
            foreach (SackItemIconDisplay item in ingredientItems)
            {
                Destroy(item.gameObject);
            }

            ingredientItems.Clear();
        }


        /// <summary>
        /// Each new slot carries the other side's item and quantity but keeps the Inventory and
        /// Index of the place it is written to. Example: cursor holds 3 herbs and the selected slot
        /// holds 1 knife; afterwards the cursor holds 1 knife and the slot holds 3 herbs. This
        /// covers picking up (the cursor was empty) and placing (the slot was empty).
        /// </summary>
        private void SwapItems(SackItemIconDisplay cursorItem, SackItemIconDisplay inventoryItem)
        {
            InventorySlot cursorItemSlot = new InventorySlot();

            cursorItemSlot.Item = cursorItem.currentSlot.Item;
            cursorItemSlot.Quantity = cursorItem.currentSlot.Quantity;
            cursorItemSlot.Inventory = inventoryItem.currentSlot.Inventory;
            cursorItemSlot.Index = inventoryItem.currentSlot.Index;

            InventorySlot inventoryItemSlot = new InventorySlot();

            inventoryItemSlot.Item = inventoryItem.currentSlot.Item;
            inventoryItemSlot.Quantity = inventoryItem.currentSlot.Quantity;
            inventoryItemSlot.Inventory = cursorItem.currentSlot.Inventory;
            inventoryItemSlot.Index = cursorItem.currentSlot.Index;

            cursorItem.currentSlot.Inventory.Slots[cursorItem.currentSlot.Index] = inventoryItemSlot;
            inventoryItem.currentSlot.Inventory.Slots[inventoryItem.currentSlot.Index] = cursorItemSlot;

            // The cursor display is always re-bound with index 0, while the inventory display
            // keeps its slot index.
            cursorItem.SetValues(cursorItem.currentSlot.Inventory.Slots[cursorItem.currentSlot.Index], 0);
            inventoryItem.SetValues(inventoryItem.currentSlot.Inventory.Slots[inventoryItem.currentSlot.Index], inventoryItem.currentSlot.Index);

            // The cursor stays visible only while it holds something.
            ShowCursor(!cursorItem.isEmpty);

            // The on-screen item bar is refreshed from the player inventory because hotbar slots
            // may have changed.
            UIGame.Instance.ItemBar.SetFromInventory(PlayerCharacter.Instance.Inventory);

            sackSelectionInfo.SetValues(selectedEquipmentItem.currentSlot);

            UpdatePrompts();
        }

        /// <summary>
        /// Moves one unit at a time from the cursor to the target until the cursor reaches 0 or the
        /// target reaches MaxStack. Example: cursor 5, target 8, MaxStack 10 leaves cursor 3 and
        /// target 10.
        /// </summary>
        private void StackItems(SackItemIconDisplay cursorItemIcon, SackItemIconDisplay inventoryItemIcon)
        {
            int cursorQuantity = cursorItemIcon.currentSlot.Quantity;
            int inventoryQuantity = inventoryItemIcon.currentSlot.Quantity;

            while (cursorQuantity - 1 >= 0 && inventoryQuantity + 1 <= inventoryItemIcon.currentSlot.Item.MaxStack)
            {
                cursorQuantity--;
                inventoryQuantity++;
            }

            InventorySlot cursorItemSlot = cursorItemIcon.currentSlot;
            InventorySlot inventoryItemSlot = inventoryItemIcon.currentSlot;

            cursorItemSlot.Quantity = cursorQuantity;
            inventoryItemSlot.Quantity = inventoryQuantity;

            // Writes back by the icons' display index; for the cursor this is 0, as SetUpEquipment
            // and SwapItems bind it.
            cursorItemIcon.currentSlot.Inventory.Slots[cursorItemIcon.index] = cursorItemSlot;
            inventoryItemIcon.currentSlot.Inventory.Slots[inventoryItemIcon.index] = inventoryItemSlot;

            cursorItemIcon.SetValues(cursorItemIcon.currentSlot.Inventory.Slots[cursorItemIcon.index], cursorItemIcon.index);
            inventoryItemIcon.SetValues(inventoryItemIcon.currentSlot.Inventory.Slots[inventoryItemIcon.index], inventoryItemIcon.index);

            UIGame.Instance.ItemBar.SetFromInventory(PlayerCharacter.Instance.Inventory);

            sackSelectionInfo.SetValues(selectedEquipmentItem.currentSlot);

            // If the whole stack moved, the cursor icon reports empty after the refresh and is
            // hidden.
            ShowCursor(!cursorItemIcon.isEmpty);

            UpdatePrompts();
        }


        #region ReturnItem
        /// <summary>
        /// Gives the held item and its full quantity back through QuestSpecialEvents, then removes
        /// the same quantity from cursorInventory by item name; with an empty cursor slot it does
        /// nothing.
        /// </summary>
        private void ReturnItem()
        {
            if (cursorInventory.Slots[0].Item)
            {
                Engine.Instance.QuestSpecialEvents.AddItemToInventory(cursorInventory.Slots[0].Item, cursorInventory.Slots[0].Quantity);
                InventoryManager.Instance.RemoveQuantityFromSlotByName(cursorInventory, cursorInventory.Slots[0].Item.name, cursorInventory.Slots[0].Quantity, false);
            }
        }
        #endregion


        /// <summary>
        /// Callers keep index within ingredientItems; the count check only guards the empty sack.
        /// </summary>
        private void SetIngredientSelection(int index)
        {
            if (ingredientItems.Count == 0) { return; }

            if (selectedSackItem) { selectedSackItem.SetSelected(false); }

            selectedSackItem = ingredientItems[index];
            selectedSackItem.SetSelected(true);
            sackSelectionInfo.SetValues(selectedSackItem.currentSlot);

            WytchAudio.PlayUINavSound(this.gameObject);

            // Scrolls the ingredients grid so the chosen icon stays inside viewLock, then replays
            // the description card animation.
            SnapListContainerToViewLock(selectedSackItem.GetComponent<RectTransform>(), viewLock, SackItemParent);
            AnimateCard();
        }

        private void AnimateCard()
        {
            // Killing the running tweens lets rapid selection changes restart the animation
            // instead of stacking tweens.
            fadeTween.Kill();
            moveTween.Kill();

            descriptionContainer.GetComponent<CanvasGroup>().alpha = 0;
            // The card is shifted 30 units left of its current position and fades in while sliding
            // back to the stored x over 0.5 s; SetUpdate(true) makes DOTween ignore
            // Time.timeScale.
            descriptionContainer.anchoredPosition += Vector2.left * 30;
            moveTween = descriptionContainer.DOAnchorPosX(descriptionContainerPos.x, 0.5f).SetUpdate(true);
            fadeTween = descriptionContainer.GetComponent<CanvasGroup>().DOFade(1f, 0.5f).SetUpdate(true);
        }

        private void SetEquipmentSelection(int index)
        {
            if (equipmentItems.Count == 0) { return; }

            if (selectedEquipmentItem) { selectedEquipmentItem.SetSelected(false); }

            selectedEquipmentItem = equipmentItems[index];
            selectedEquipmentItem.SetSelected(true);
            sackSelectionInfo.SetValues(selectedEquipmentItem.currentSlot);
            // Prompts depend on both the cursor and the new selection, so they are recomputed on
            // every selection change.
            UpdatePrompts();

            WytchAudio.PlayUINavSound(this.gameObject);

            // The cursor follows the selected slot.
            PositionCursor();

            // Only tool slots, the indices after the hotbar row, scroll the tool grid. Example:
            // with 5 hotbar slots, index 7 scrolls and index 3 does not.
            if (index > equipmentInventoryCellsInRow-1)
                SnapListContainerToViewLock(selectedEquipmentItem.GetComponent<RectTransform>(), equipmentViewLock, equipmentInventoryParent);

            AnimateCard();
        }

        private void HighlightEquipmentSelectionFromCursor(int index)
        { 
            // -1 is skipped, which matches what IndexOf returns for a missing item.
            if (index != -1)
            {
                equipmentItems[index].SetHighlighted(true);
            }
        }

        private void UnhighlightEquipmentSelectionFromCursor(int index)
        { 
            if (index != -1)
            {
                equipmentItems[index].SetHighlighted(false);
            }
        }

        private void HighlightIngredientSelectionFromCursor(int index)
        {
            if (index != -1)
            {
                ingredientItems[index].SetHighlighted(true);
            }
        }

        private void UnhighlightIngredientSelectionFromCursor(int index)
        {
            if (index != -1)
            {
                ingredientItems[index].SetHighlighted(false);
            }
        }

        private void UpdatePrompts()
        {
            // Checks run in order: the same stackable item gives Combine; an empty cursor over a
            // filled slot gives Select; a held item over an empty slot gives Place; two different
            // items give Swap. Anything else, such as both sides empty or the same item with
            // MaxStack 1, falls back to Select.
            if (cursorItem.currentSlot.Item == selectedEquipmentItem.currentSlot.Item && cursorItem.currentSlot.Item && cursorItem.currentSlot.Item.MaxStack > 1)
            {
                confirmPrompt.SetPromptText("Combine");
            }
            else if (cursorItem.currentSlot.IsEmpty && !selectedEquipmentItem.currentSlot.IsEmpty)
            {
                confirmPrompt.SetPromptText("Select");
            }
            else if (!cursorItem.currentSlot.IsEmpty && selectedEquipmentItem.currentSlot.IsEmpty)
            {
                confirmPrompt.SetPromptText("Place");
            }
            else if (!cursorItem.currentSlot.IsEmpty && !selectedEquipmentItem.currentSlot.IsEmpty && cursorItem.currentSlot.Item != selectedEquipmentItem.currentSlot.Item)
            {
                confirmPrompt.SetPromptText("Swap");
            }
            else
            {
                confirmPrompt.SetPromptText("Select");
            }
        }

        public void PositionCursor()
        {
            // Briefly parents the cursor under the selected slot, sets its icon offset 20 units
            // down and 20 left, then moves it into the same container as that slot.
            cursorItem.transform.SetParent(selectedEquipmentItem.transform);

            cursorItem.iconRectTransform.anchoredPosition = Vector2.down * 20 + Vector2.left * 20;

            cursorItem.transform.SetParent(selectedEquipmentItem.transform.parent);
        }

        public void ShowCursor(bool active)
        {
            cursorItem.gameObject.SetActive(active);
        }

        /// <summary>
        /// Moves listContainer vertically in world space so the selection's top and bottom fall
        /// inside viewLock, with a 20-unit margin.
        /// </summary>
        public void SnapListContainerToViewLock(RectTransform selection, RectTransform viewLock, Transform listContainer)
        {
            // Refresh the canvas so the positions are up to date.
            Canvas.ForceUpdateCanvases();

            // Calculate bounds
            Vector3[] cellCorners = new Vector3[4];
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 1
            // gives the top y and index 0 the bottom y.
            selection.GetWorldCorners(cellCorners);

            Vector3[] viewLockCorners = new Vector3[4];
            viewLock.GetWorldCorners(viewLockCorners);

            float viewLockTopY = viewLockCorners[1].y;
            float viewLockBottomY = viewLockCorners[0].y;
            float cellTopY = cellCorners[1].y;
            float cellBottomY = cellCorners[0].y;

            Vector2 moveTo = Vector2.zero;

            if (cellTopY > viewLockTopY)
            {
                // Example: cell top 520 and lock top 500 move the container down by 40 over 0.3 s.
                float distanceOverThreshold = (cellTopY - viewLockTopY) + 20;

                moveTo = new Vector2(listContainer.transform.position.x, listContainer.transform.position.y - distanceOverThreshold);

                listContainer.DOMove(moveTo, 0.3f).SetUpdate(true);
            }

            // The two checks are independent; each one that fires starts its own unscaled-time
            // tween.
            if (cellBottomY < viewLockBottomY)
            {
                float distanceOverThreshold = (viewLockBottomY - cellBottomY) + 20;

                moveTo = new Vector2(listContainer.transform.position.x, listContainer.transform.position.y + distanceOverThreshold);

                listContainer.DOMove(moveTo, 0.3f).SetUpdate(true);
            }
        }

        public override bool IsCurrentlyInFocus()
        {
            return base.IsCurrentlyInFocus();
        }

        public override void GainFocus()
        {
            base.GainFocus();
            // The pause event is raised before the views are built.
            Engine.Instance.Event_GamePaused.Run();
            SetupIngredients();

            // SetupIngredients has already selected ingredient 0; the equipment slots are filled
            // and slot 0 selected next, since the equipment toggle is turned on.
            SetUpEquipment();

            SetEquipmentSelection(0);
            equipmentToggle.isOn = true;
            this.UIBook.Show();
            Show();
            // Forces the equipment layout so slot positions are current before PositionCursor
            // reparents the cursor relative to the selected slot.
            LayoutRebuilder.ForceRebuildLayoutImmediate(equipmentRect);
            PositionCursor();
        }

        public override void LoseFocus()
        {
            base.LoseFocus();
            // The held item is returned before hiding so it goes back into the player inventory.
            ReturnItem();
            
            UIBook.Hide();
            Hide();
        }

        public override void Show()
        {
            base.Show();
            equipmentToggle.isOn = true;
        }

        public override void Hide()
        {
            base.Hide();
            // Hiding always destroys the ingredient icons; GainFocus rebuilds them.
            ClearSack();
        }

        public override void SetControllerMaps()
        {
            base.SetControllerMaps();
        }

        private void CancelMenu()
        {
            // Shared by Cancel and Exit: return the held item, play the cancel sound and hand
            // focus back to the game.
            ReturnItem();

            WytchAudio.PostEvent("Play_sfx_ui_cancel", this.gameObject, false);

            UIManager.Instance.SetFocus(Focus.GAME);
        }

        #region UI Events

        private void UIEvent_SelectDown()
        {
            if (!IsCurrentlyInFocus()) { return; }

            if (!equipmentShown)
            {
                // Ingredients move one row down; the move is refused if it would pass the last
                // item. Example: 12 items, row 5, index 8 gives 13 > 11, so the selection stays.
                int index = ingredientItems.IndexOf(selectedSackItem);

                if (index + numberSackItemsPerRow > ingredientItems.Count - 1) { return; }

                index += numberSackItemsPerRow;

                SetIngredientSelection(index);
            }
            else
            {
                int index = equipmentItems.IndexOf(selectedEquipmentItem);

                // The equipment row width is the hotbar slot count, so down from a hotbar slot
                // lands on the tool slot in the same column.
                if (index + equipmentInventoryCellsInRow > equipmentItems.Count - 1) { return; }

                index += equipmentInventoryCellsInRow;

                SetEquipmentSelection(index);
            }
        }

        private void UIEvent_SelectUp()
        {
            if (!IsCurrentlyInFocus()) { return; }

            if (!equipmentShown)
            {
                int index = ingredientItems.IndexOf(selectedSackItem);

                // Moves one row up and stays put on the top row instead of wrapping.
                if (index - numberSackItemsPerRow < 0) { return; }

                index -= numberSackItemsPerRow;

                SetIngredientSelection(index);
            }
            else
            {
                int index = equipmentItems.IndexOf(selectedEquipmentItem);

                if (index - equipmentInventoryCellsInRow < 0) { return; }

                index -= equipmentInventoryCellsInRow;

                SetEquipmentSelection(index);
            }
        }

        private void UIEvent_SelectLeft()
        {
            if (!IsCurrentlyInFocus()) { return; }

            if (!equipmentShown)
            {
                int index = ingredientItems.IndexOf(selectedSackItem);

                // Left wraps from the first item to the last.
                index--;

                if (index < 0) { index = ingredientItems.Count - 1; }

                SetIngredientSelection(index);
            }
            else
            {
                int index = equipmentItems.IndexOf(selectedEquipmentItem);

                index--;

                if (index < 0) { index = equipmentItems.Count - 1; }

                SetEquipmentSelection(index);
            }
        }

        private void UIEvent_SelectRight()
        {
            if (!IsCurrentlyInFocus()) { return; }

            if (!equipmentShown)
            {
                int index = ingredientItems.IndexOf(selectedSackItem);

                index++;

                // Right wraps from the last item to the first; a -1 from IndexOf also becomes 0
                // here.
                if (index > ingredientItems.Count - 1) { index = 0; }

                SetIngredientSelection(index);
            }
            else
            {
                int index = equipmentItems.IndexOf(selectedEquipmentItem);

                index++;

                if (index > equipmentItems.Count - 1) { index = 0; }

                SetEquipmentSelection(index);
            }
        }

        private void UIEvent_Cancel()
        {
            if (!IsCurrentlyInFocus()) { return; }

            CancelMenu();
        }

        private void UIEvent_Exit()
        {
            if (!IsCurrentlyInFocus()) { return; }

            CancelMenu();
        }

        private void UIEvent_ToggleDisplay()
        {
            if (!IsCurrentlyInFocus()) { return; }

            SwitchDisplay();
        }

        private void UIEvent_Move()
        {
            if (!IsCurrentlyInFocus()) { return; }

            // Works only in the equipment view.
            if (!equipmentShown) { return; }

            int index = equipmentItems.IndexOf(selectedEquipmentItem);

            // Maps any slot to the hotbar slot in the same column. Example: 5 hotbar slots and
            // index 12 give 2.
            index %= equipmentInventoryCellsInRow;

            SetEquipmentSelection(index);
        }

        private void UIEvent_Confirm()
        {
            if (!IsCurrentlyInFocus()) { return; }

            // Confirm does nothing in the ingredients view.
            if (!equipmentShown) { return; }

            InteractWithSlot();
        }

        /// <summary>
        /// Also wired to each slot's button-down in Start; hovering selects the slot first, so a
        /// click acts on the slot under the pointer.
        /// </summary>
        private void InteractWithSlot()
        {
            // The same non-null item on both sides stacks; otherwise, if either side holds an
            // item, they swap. If both sides are empty, nothing happens.
            if (cursorItem.currentSlot.Item == selectedEquipmentItem.currentSlot.Item && cursorItem.currentSlot.Item)
            {
                Debug.Log("Combine items");
                StackItems(cursorItem, selectedEquipmentItem);
            }
            else if (cursorItem.currentSlot.Item || selectedEquipmentItem.currentSlot.Item)
            {
                SwapItems(cursorItem, selectedEquipmentItem);
            }
        }
        #endregion
    }
}
