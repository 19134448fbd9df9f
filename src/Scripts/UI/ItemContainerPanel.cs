using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MBEvents;
using Wytchwood.Extensions;
using TMPro;
using DG.Tweening;

namespace Wytchwood
{
    /// <summary>
    /// A UI panel that shows a List of items an item container, 
    /// allowing the player to select the items in the container. 
    /// </summary>
    public class ItemContainerPanel : MonoBehaviour
    {
        // The current inventory being rendered in this panel
        protected Inventory inventory;
        // The entity of the currently selected slot
        protected Entity selectedSlotEntity;

        // Subclasses implement these public vars that are exposed to the Unity inspector
        public MBEvent<Entity, Vector3, bool> Event_SendInspectorCardDataFromItembar { get; } = new MBEvent<Entity, Vector3, bool>();
        public MBEvent<Entity, Vector3, bool> Event_SendInspectorCardDataFromStoragePanel { get; } = new MBEvent<Entity, Vector3, bool>();
        public UnityEngine.RectTransform RectTransform;
        public GameObject SlotPrefab;
        public LayoutGroup LayoutGroup;
        public RectTransform Indicator;
        public RectTransform InspectorCardPoint;
        public Sprite SelectedSprite;
        public Sprite DeselectedSprite;

        // Cache RectTransforms on each slot prefab so can so focus indicator properly
        protected RectTransform rectTransform;
        // Current index of the selected slot
        protected int selectedIndex;
        public List<RectTransform> SlotRectTransforms { get { return slotRectTransforms; } }
        protected List<RectTransform> slotRectTransforms;
        protected Tweener indicatorPosTweener;
        protected Tweener indicatorScaleTweener;

        // Hide the implemented layer in the inspector window 
        // since we already have this getter to dynamically retrieve it in editor
        [HideInInspector]
        public UILayer Layer;

        // PROPERTIES
        // Get an external flag if the inventory is dirty
        public bool IsDirty { get; set; }
        // Get an external flag if the panel currently has focus
        public bool HasFocus { get { return this.hasFocus; } }
        // Get the inventory of this panel
        public Inventory Inventory { get { return inventory; } }
        // Get the index of the selected inventory slot
        public int SelectedSlotIndex { get { return selectedIndex; } }
        // Get overall info of selected slot
        public InventorySlot SelectedInventorySlot
        {
            get
            {
                // Returns null when nothing is selected or no inventory has been set yet.
                if (selectedIndex == -1 || inventory == null) return null;
                return inventory.Slots[selectedIndex];
            }
        }
        // Get the entity of the selected inventory slot
        public Entity SelectedSlotEntity { get { return selectedSlotEntity; } }

        protected bool hasFocus = true;
        protected int previousSelectedIndex = -1; // whether the selected index has changed or not
        protected List<GameObject> gridItemPool = new List<GameObject>();
        protected List<GameObject> gridItemActive = new List<GameObject>();
        protected bool gainedFocusThisFrame; // To see if we should accept Input or not. Prevents current frame from inputting stuff

        protected UICursor CursorLayer;

        #region Unity Messages
        protected virtual void Awake()
        {
            UIManager.Instance.Event_InputSelectUp.AddListener(UIEvent_SelectUp);
            UIManager.Instance.Event_InputSelectDown.AddListener(UIEvent_SelectDown);
            UIManager.Instance.Event_InputSelectLeft.AddListener(UIEvent_SelectLeft);
            UIManager.Instance.Event_InputSelectRight.AddListener(UIEvent_SelectRight);
            UIManager.Instance.Event_InputConfirm.AddListener(UIEvent_Confirm);
            UIManager.Instance.Event_InputCancel.AddListener(UIEvent_Cancel);
            UIManager.Instance.Event_InputMove.AddListener(UIEvent_Move);
            UIManager.Instance.Event_InputSingleQuickSwap.AddListener(UIEvent_SingleQuickSwap);
            slotRectTransforms = new List<RectTransform>();

            // Found at runtime from the parents, which is why the field is hidden in the
            // inspector.
            Layer = GetComponentInParent<UILayer>();
            CursorLayer = UIManager.Instance.CursorLayer;
        }

        protected virtual void Update()
        {
            // A held stack is put back once the player walks farther than CancelSwapDistance from
            // where the swap started.
            if (CursorLayer.IsSwapping && Vector3.Distance(Player.Instance.StartSwapPos, Player.Instance.transform.position) > Engine.Instance.PlayerSettings.CancelSwapDistance)
            {
                CancelCursorSwap();
            }

            if (IsDirty)
            {
                OnIsDirty();
                IsDirty = false;
            }

            // Reset gainedFocusThisFrame flag
            if (gainedFocusThisFrame) gainedFocusThisFrame = false;
            // Stored at the end of the frame, so during the next frame's input it still holds this
            // frame's selection.
            previousSelectedIndex = selectedIndex;
        }
        #endregion

        #region Input
        /// <summary>
        /// Did we gain focus literally THIS frame? 
        /// Necessary to stop this frame's input (since input happens before focus gets changed)
        /// </summary>
        /// <returns></returns>
        protected virtual bool AcceptsInput()
        {
            // Input is taken only when the parent layer is in focus, this panel has focus, and
            // focus was not gained during the current frame.
            return Layer.IsCurrentlyInFocus() && !gainedFocusThisFrame && HasFocus;
        }

        /// <summary>
        /// Put slot in hand if hand is empty, or swap if hand has an item. Overridden in StoragePanel to also perform a swap.
        /// </summary>
        protected virtual void Confirm()
        {
            if (inventory.Slots[selectedIndex].Item != null && inventory.Slots[selectedIndex].Item.IsIngredient)
            {
                RectTransform slot = slotRectTransforms[selectedIndex];
                // The flying icon is a copy parented to the panel. Setting IsDirty below rebuilds
                // the slots, and this copy must outlive that rebuild until StoreIngredientCallback
                // destroys it.
                RectTransform itemRect = Instantiate<RectTransform>(slot.transform.GetChild(0) as RectTransform, slot.transform.position, new Quaternion(0, 0, 0, 0), transform);
                float animTime = 0.4f;
                Vector3 targetPosition = UIContainer.Instance.SpellBookClosed.transform.position;
                // SetUpdate(true) runs the tweens on unscaled time, so the animation still plays
                // while the game's time scale is zero.
                itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true)
                .OnComplete(() =>
                {
                    DOTween.To(() => { return itemRect.position; }, x => { itemRect.position = x; }, targetPosition, animTime).SetUpdate(true).SetEase(Ease.InQuad)
                    .OnComplete(() => { StoreIngredientCallback(itemRect.gameObject); });
                });

                // The whole stack moves into the hidden player inventory at once, while the flying
                // copy is still animating.
                int count = inventory.Slots[selectedIndex].Quantity;
                InventoryManager.Instance.AddItem(PlayerCharacter.Instance.HiddenPlayerInventory, inventory.Slots[selectedIndex].Item.name, count);
                InventoryManager.Instance.RemoveQuantityFromSlot(inventory.Slots[selectedIndex], count);
                IsDirty = true;
                WytchAudio.PlayUINavSound(gameObject);
                return;
            }
            // If we're currently swapping, complete the swap
            if (CursorLayer.IsSwapping)
            {
                // The held stack is always in cursor slot 0.
                SwapCursorSlot(CursorLayer.Inventory.Slots[0], inventory.Slots[selectedIndex]);
            }
            // If we're not swapping and the panel slot is not empty, then swap the panel slot into the cursor
            else if (!inventory.Slots[selectedIndex].IsEmpty)
            {
                SwapCursorSlot(inventory.Slots[selectedIndex], CursorLayer.Inventory.Slots[0]);
            }
        }

        /// <summary>
        /// Runs when the flying copy reaches the spellbook. It plays the book's pop and removes the
        /// copy.
        /// </summary>
        protected void StoreIngredientCallback( GameObject itemCopy )
        {
            UIContainer.Instance.PopSpellbook();
            GameObject.Destroy(itemCopy);
        }

        /// <summary>
        /// Swap a cursor slot into this panel's slot, or vise versa
        /// </summary>
        public void SwapCursorSlot(InventorySlot from, InventorySlot to)
        {
            Debug.Log("Is null?: " + (from.Inventory == null));
            // Returns the items back to the slots
            string fromItemName = from.ItemName;
            int fromQuantity = from.Quantity;
            int fromIndex = from.Inventory.Slots.IndexOf(from);

            string toItemName = to.ItemName;
            int toQuantity = to.Quantity;
            int toIndex = to.Inventory.Slots.IndexOf(to);

            // Remembered so CancelCursorSwap can put a held stack back where it was picked up.
            CursorLayer.ReturnSlot = from;

            // Name, quantity and index of both slots are read above, before anything is removed,
            // because removing a stack empties the slot and would lose those values.
            InventoryManager.Instance.RemoveQuantityFromSlot(from, fromQuantity);
            InventoryManager.Instance.RemoveQuantityFromSlot(to, toQuantity);

            // The target slot is filled at its own index first. The displaced stack then goes back
            // into the exact index the moved stack came from, which turns the move into a swap.
            InventoryManager.Instance.AddItem(to.Inventory, fromItemName, fromQuantity, toIndex);
            // An empty target has nothing to send back, so the source slot stays empty.
            if (toQuantity > 0)
            {
                InventoryManager.Instance.AddItem(from.Inventory, toItemName, toQuantity, fromIndex);
            }
            IsDirty = true;

            // Resets the reference point that Update measures against. Walking farther than
            // CancelSwapDistance from here cancels the swap.
            Player.Instance.StartSwapPos = Player.Instance.transform.position;

            // Play a placement sound
            WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);

            if (CursorLayer.CursorSlot.IsEmpty)
            {
                CursorLayer.HideCursor();
            }
            else
            {
                CursorLayer.ShowCursor(Indicator);
            }
        }

        public void CancelCursorSwap()
        {
            Debug.Log("Cancel Cursor Swap");
            InventorySlot slot = CursorLayer.Inventory.Slots[0];
            
            CursorLayer.HideCursor();

            if (CursorLayer.ReturnSlot.IsEmpty)
            {
                // The add uses slot.ItemName and slot.Quantity, so it must run before the cursor
                // slot is emptied on the next line.
                InventoryManager.Instance.AddItem(CursorLayer.ReturnSlot.Inventory, slot.ItemName, slot.Quantity, CursorLayer.ReturnSlot.Inventory.Slots.IndexOf(CursorLayer.ReturnSlot));
                InventoryManager.Instance.RemoveQuantityFromSlot(slot, slot.Quantity);
            }
            else
            {
                // Should not get here, since swapping fruit to an occupied position will swap the items to the old slot.
                Debug.LogError("TODO: Return slot is taken. Find a new one or drop item to ground.");
                slot.IsEmpty = true;
            }

            WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
            // Cleared only after the stack has been returned, so nothing can send a later stack
            // back to this old slot.
            CursorLayer.ReturnSlot = null;
            IsDirty = true;
        }

        /// <summary>
        /// Drop item hand at slot location if hand holds an item
        /// </summary>
        protected virtual void Cancel()
        {
            // Return the cursor slot back to its old position
            if (!CursorLayer.CursorSlot.IsEmpty)
            {
                CancelCursorSwap();

                // The card is hidden only when a held stack was actually returned.
                if (UIInspector.Instance.InspectorCard.isActiveAndEnabled)
                {
                    UIInspector.Instance.InspectorCard.gameObject.SetActive(false);
                }
            }
        }
        #endregion

        #region Selecting
        /// <summary>
        /// Get focus. Focus indicates that this panel is the one which accepts player input.
        /// </summary>
        public virtual void GainFocus()
        {
            hasFocus = true;
            gainedFocusThisFrame = true; // Sanity flag to stop accepting input same frame we get focus
            Indicator.gameObject.SetActive(true);
            UpdateSelectionImages();
            // If there's a cursor slot, move the cursor along with the indicator
            if (!CursorLayer.CursorSlot.IsEmpty)
            {
                // Keeps a held stack drawn at the indicator while the panel takes focus.
                CursorLayer.SetCursorPos(Indicator, false);
            }
        }

        public virtual void LoseFocus()
        {
            hasFocus = false;
            Indicator.gameObject.SetActive(false);
            UpdateSelectionImages();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Swap slot with default empty slot
        /// </summary>
        protected virtual void QuickSwap()
        {
        }

        protected virtual void SingleQuickSwap()
        {
        }
        #endregion

        #region Public Methods
        public virtual void UpdateInspectorCard()
        {
            // The inspector card is only driven while the storage panel is active.
            if (!UIContainer.Instance.StoragePanel.isActiveAndEnabled)
            {
                return;
            }

            // An empty slot hides the card and leaves selectedSlotEntity at the previous item's
            // entity.
            if (SelectedInventorySlot.Item == null)
            {
                if (UIInspector.Instance.InspectorCard.isActiveAndEnabled)
                {
                    UIInspector.Instance.InspectorCard.gameObject.SetActive(false);
                }
                return;
            }
            
            selectedSlotEntity = SelectedInventorySlot.Item.Entity;
            
            // "Kick" the card to reset it position
            if (UIInspector.Instance.InspectorCard.isActiveAndEnabled)
            {
                UIInspector.Instance.InspectorCard.gameObject.SetActive(false);
            }

            UIInspector.Instance.InspectorCard.SetToTargetPosition();
            UIInspector.Instance.InspectorCard.gameObject.SetActive(true);
        }

        public virtual void SetFromInventory(Inventory inventory)
        {
            this.inventory = inventory;
            ClearLayout();
            AddSlots(inventory);
            // A new inventory can be shorter than the last one. An index past its end falls back
            // to the first slot.
            if (selectedIndex >= inventory.Slots.Count) selectedIndex = 0;
            // Have to rebuild layout, otherwise can't determine layout max width/height before the 2nd frame
            // https://forum.unity.com/threads/layoutrebuilder-forcerebuildlayoutimmediate.838854/
            LayoutRebuilder.ForceRebuildLayoutImmediate(LayoutGroup.transform as RectTransform);
            AfterInventorySetup();
            MoveIndicator(true);
            UpdateInspectorCard();
        }

        protected virtual void AfterInventorySetup()
        {

        }

        protected virtual void ClearLayout()
        {
            foreach (GameObject obj in gridItemActive)
            {
                obj.SetActive(false);
            }
            // Deactivated slots go back to the pool so the next AddSlots reuses them rather than
            // instantiating again.
            gridItemPool.AddRange(gridItemActive);
            gridItemActive.Clear();
            if(slotRectTransforms != null)
                slotRectTransforms.Clear();
        }

        protected virtual void AddSlots(Inventory inventory)
        {
            int i = 0;
            foreach (InventorySlot slot in inventory.Slots)
            {
                GameObject obj;
                // Try to grab from pool first
                if (gridItemPool.Count == 0)
                {
                    obj = Instantiate(SlotPrefab);
                }
                else
                {
                    // Pooled objects are reused from the front. Only when the pool is empty is a
                    // new slot instantiated.
                    obj = gridItemPool[0];
                    gridItemPool.RemoveAt(0);
                    obj.SetActive(true);
                }

                gridItemActive.Add(obj);

                ItemContainerGridItem gridItem = obj.GetComponent<ItemContainerGridItem>();
                gridItem.SetIndex(i);

                // Pooled slot objects keep the listeners from their previous build. Without
                // clearing them, one press would fire once for every past build.
                gridItem.mbButton.Event_OnButtonEnter.RemoveAllListeners();
                gridItem.mbButton.Event_OnButtonEnter.AddListener(() =>
                {
                    // Reads itemIndex when the event fires, not when the listener is added, so a
                    // reused slot reports its current index.
                    SetSelectionIndex(gridItem.itemIndex);
                    MoveIndicator();
                });
                gridItem.mbButton.Event_OnButtonDown.RemoveAllListeners();
                gridItem.mbButton.Event_OnButtonDown.AddListener(() =>
                {
                    TakeSelectedItem();
                });


                slotRectTransforms.Add(gridItem.rectTransform);

                SetSlotView(gridItem.gameObject, slot);
                // worldPositionStays is false so the slot keeps its prefab-local layout values
                // instead of being offset to preserve its world position.
                gridItem.transform.SetParent(LayoutGroup.transform, false);
                i++;
            }
        }

        protected virtual void SetSlotView(GameObject slotObj, InventorySlot slot)
        {
            RectTransform iconRect = slotObj.transform.Find("Mask").GetComponentInChildren<RectTransform>();
            Image icon = slotObj.transform.Find("Mask").GetComponentInChildren<Image>();
            TextMeshProUGUI qty = slotObj.GetComponentInChildren<TextMeshProUGUI>();

            icon.enabled = !slot.IsEmpty;
            icon.sprite = slot.IsEmpty ? null : slot.Item.Sprite;

            if (!slot.IsEmpty)
            {
                iconRect.FitImageWithinParent(slot.Item.Sprite, iconRect.parent.GetComponent<RectTransform>());
            }

            // Set quantity to number if not empty
            qty.text = slot.IsEmpty ? "" : slot.Quantity.ToString();
            // Set colour WHITE if the slot is not empty, 
            // RED if quantity is maximum stackable,
            // and Clear (invisible) if quantity is 1
            Color quantityColor = Color.clear;
            // The checks run in order and later ones win. A full stack turns red, but a quantity
            // of 1 is always hidden, even when MaxStack is 1.
            if (!slot.IsEmpty) quantityColor = Color.white;
            if (slot.Item != null && slot.Quantity == slot.Item.MaxStack)
            {
                quantityColor = Color.red;
            }
            if(slot.Quantity == 1)
            {
                quantityColor = Color.clear;
            }
            qty.color = quantityColor;

            if (slot.UIPop)
            {
                // The flag is consumed before the pop plays, so the next rebuild of this slot does
                // not replay it.
                slot.UIPop = false;
                // A pooled icon may have been left mid-pop, so its scale is reset before the 1 →
                // 1.25 → 1 pulse.
                icon.rectTransform.localScale = Vector3.one;
                Sequence sequence = DOTween.Sequence();
                sequence.Append(icon.rectTransform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), 0.1f));
                sequence.Append(icon.rectTransform.DOScale(Vector3.one, 0.1f));
                sequence.SetUpdate(true);
            }
            IsDirty = true;
        }

        protected virtual void OnIsDirty()
        {
            ClearLayout();
            AddSlots(inventory);
        }

        public virtual void MoveIndicator(bool first = false)
        {
            if (slotRectTransforms.Count == 0)
            {
                return;
            }
            RectTransform slotRect = slotRectTransforms[selectedIndex];

            // Measured before the running tween is completed, so it is the distance from where the
            // indicator currently is on screen.
            float distanceFromTarget = Mathf.Abs(Indicator.position.x - slotRect.position.x);

            // Kill tweens manually because it won't happen automatically
            if (indicatorPosTweener != null && indicatorPosTweener.IsActive()) indicatorPosTweener.Complete();
            if (indicatorScaleTweener != null && indicatorScaleTweener.IsActive())
            {
                indicatorScaleTweener.Kill();
                Indicator.localScale = Vector3.one;
            }

            // Jumps of more than 100 units, such as wrapping to the other end of a row, snap
            // instead of sliding. The first placement also snaps and plays no sound.
            if (first || distanceFromTarget > 100f)
            {
                Indicator.position = slotRect.position;
            }
            else
            {
                indicatorPosTweener = Indicator.DOMove(slotRect.position, 0.15f).SetUpdate(true);
                // Stretches the indicator to 1.4 times the slot's x scale, then settles back to
                // the slot's scale, taking 0.07 s each way.
                indicatorScaleTweener = Indicator.DOScaleX(slotRect.localScale.x * 1.4f, 0.07f).SetUpdate(true).OnComplete(() =>
                {
                    indicatorScaleTweener = Indicator.DOScaleX(slotRect.localScale.x, 0.07f).SetUpdate(true);
                });
            }

            // If there's a cursor slot, move the cursor along with the indicator
            if (!CursorLayer.CursorSlot.IsEmpty)
            {
                CursorLayer.SetCursorPos(slotRect, false);
            }

            // Play blip sound
            if(!first)
                WytchAudio.PlayUINavSound(gameObject);
        }

        public virtual void UpdateSelectionImages()
        {
            // Color node bg as selected
            foreach (Transform child in LayoutGroup.transform)
            {
                // Set selected node bg as not selected
                if (!hasFocus)
                {
                    Image bg = child.GetComponent<Image>();
                    bg.sprite = DeselectedSprite;
                    // The unfocused panel shows every slot with the deselected sprite at 30%
                    // opacity, and the focused panel at full opacity.
                    bg.color = new Color(1f, 1f, 1f, 0.3f);
                }
                else
                {
                    Image bg = child.GetComponent<Image>();
                    bg.sprite = SelectedSprite;
                    bg.color = new Color(1f, 1f, 1f, 1f);
                }
            }
        }

        public virtual void ChangeSelectionIndex(int count)
        {
            // Adding Count keeps the left operand non-negative, because C# % keeps the sign of the
            // dividend. With 8 slots, index 0 and count -1 gives (0 - 1 + 8) % 8 = 7. This only
            // wraps correctly while count >= -Count, and there must be at least one slot or the
            // modulo divides by zero.
            selectedIndex = (selectedIndex + count + slotRectTransforms.Count) % slotRectTransforms.Count;
            UpdateInspectorCard();
        }

        public virtual void SetSelectionIndex(int count)
        {
            selectedIndex = count;
            UpdateInspectorCard();
        }

        public virtual void SelectLeft()
        {
            // Horizontal, vertical, right
            // Each item in the container jumps selection along 1, loop round when out of bounds
            if (LayoutGroup is HorizontalLayoutGroup || LayoutGroup is VerticalLayoutGroup)
            {
                ChangeSelectionIndex(-1);
            }
            else if (LayoutGroup is GridLayoutGroup)
            {
                GridLayoutGroup group = LayoutGroup as GridLayoutGroup;
                int colCount = 0;
                if (group.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
                {
                    colCount = group.constraintCount;
                }
                else
                {
                    // Need to implement
                    throw new System.NotImplementedException();
                }
                // If on left side of grid
                if (selectedIndex % colCount == 0)
                {
                    // Left from the first column wraps to the last column of the same row. With 4
                    // columns, index 8 goes to 8 + 3 = 11.
                    ChangeSelectionIndex(colCount - 1);
                }
                else
                {
                    ChangeSelectionIndex(-1);
                }
            }
            MoveIndicator();
        }

        public virtual void SelectRight()
        {
            // Does it have a horizontal, vertical, right
            // Each item in the container jumps selection along 1, loop round when out of bounds
            if (LayoutGroup is HorizontalLayoutGroup || LayoutGroup is VerticalLayoutGroup)
            {
                ChangeSelectionIndex(1);
            }
            else if (LayoutGroup is GridLayoutGroup)
            {
                GridLayoutGroup group = LayoutGroup as GridLayoutGroup;
                int colCount = 0;
                if (group.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
                {
                    colCount = group.constraintCount;
                }
                else
                {
                    // Need to implement
                    throw new System.NotImplementedException();
                }
                // If on right side of grid
                if (selectedIndex % colCount == colCount - 1)
                {
                    // Right from the last column wraps to the first column of the same row. With 4
                    // columns, index 11 goes to 11 - 3 = 8.
                    ChangeSelectionIndex(-colCount + 1);
                }
                else
                {
                    ChangeSelectionIndex(1);
                }
            }
            MoveIndicator();
        }

        public virtual void SelectUp()
        {
            // Same as selectLeft
            if (LayoutGroup is VerticalLayoutGroup)
            {
                ChangeSelectionIndex(-1);
                MoveIndicator();
            }
            // Same as selectLeft
            else if (LayoutGroup is GridLayoutGroup)
            {
                GridLayoutGroup group = LayoutGroup as GridLayoutGroup;
                if (group.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
                {
                    // Moves one whole row. Past the top it wraps through ChangeSelectionIndex:
                    // with 4 columns and 12 slots, index 1 goes to (1 - 4 + 12) % 12 = 9.
                    ChangeSelectionIndex(-group.constraintCount);
                }
                else
                {
                    if (group.constraint == GridLayoutGroup.Constraint.FixedRowCount)
                        throw new System.NotImplementedException("Need to calculate column count using FixedRowCount constraint");
                    if (group.constraint == GridLayoutGroup.Constraint.Flexible)
                        throw new System.NotImplementedException("Need to calculate column count using Flexible constraint");
                }
                MoveIndicator();
            }
        }

        public virtual void SelectDown()
        {
            // Same as selectRight
            if (LayoutGroup is VerticalLayoutGroup)
            {
                ChangeSelectionIndex(1);
                MoveIndicator();
            }
            // Same as selectRight
            else if (LayoutGroup is GridLayoutGroup)
            {
                GridLayoutGroup group = LayoutGroup as GridLayoutGroup;
                if (group.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
                {
                    ChangeSelectionIndex(group.constraintCount);
                }
                else
                {
                    if (group.constraint == GridLayoutGroup.Constraint.FixedRowCount)
                        throw new System.NotImplementedException("Need to calculate column count using FixedRowCount constraint");
                    if (group.constraint == GridLayoutGroup.Constraint.Flexible)
                        throw new System.NotImplementedException("Need to calculate column count using Flexible constraint");
                }
                MoveIndicator();
            }
        }
        #endregion

        #region UI Event Callbacks
        private void UIEvent_SelectUp()
        {
            if (AcceptsInput()) SelectUp();
        }

        private void UIEvent_SelectDown()
        {
            if (AcceptsInput()) SelectDown();
        }

        private void UIEvent_SelectLeft()
        {
            if (AcceptsInput()) SelectLeft();
        }

        private void UIEvent_SelectRight()
        {
            if (AcceptsInput()) SelectRight();
        }

        public virtual void UIEvent_Confirm()
        {
            TakeSelectedItem();
        }

        private void TakeSelectedItem()
        {
            if (AcceptsInput())
            {
                QuickSwap();
                UpdateInspectorCard();
            }
        }

        private void UIEvent_Cancel()
        {
            if (AcceptsInput()) Cancel();
        }

        private void UIEvent_Move()
        {
            if (AcceptsInput()) { }
        }

        private void UIEvent_SingleQuickSwap()
        {
            if (AcceptsInput()) { }
        }
        #endregion
    }
}
