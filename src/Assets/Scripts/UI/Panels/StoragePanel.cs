/*
 * Shows a storage inventory as a grid and moves items out of it into the player's inventories,
 * with a flying copy of the slot icon for each move. QuickSwap moves a whole stack and
 * SingleQuickSwap moves one unit. Ingredients go to the hidden player inventory and fly to the
 * closed spell book. Other items go to the item bar, and QuickSwap falls back to the tool
 * inventory. Source quantities drop at once, but most destination AddItem calls run only when each
 * tween finishes. Setting IsDirty on this panel and on the item bar makes OnIsDirty redraw the
 * slots.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Wytchwood.Extensions;

namespace Wytchwood
{
    public class StoragePanel : ItemContainerPanel
    {
        public FitToChildPreferredSize FitSize;
        public TMPro.TextMeshProUGUI Title;
        /// <summary>
        /// Comes from the base LayoutGroup cast in Awake, so it is null when that group is not a
        /// GridLayoutGroup, and the LayoutBy methods then need it to be a grid.
        /// </summary>
        private GridLayoutGroup grid;
        /// <summary>
        /// Cached once in Awake; its Inventory receives non-ingredient swaps and its IsDirty is
        /// raised after QuickSwap and the item-bar paths of SingleQuickSwap.
        /// </summary>
        private ItemBar itemBar = null;

        protected override void Awake()
        {
            base.Awake();
            // Runs after base.Awake so that LayoutGroup is already assigned when it is cast here.
            grid = LayoutGroup as GridLayoutGroup;
            // Requires UIManager.Instance and its GameLayer to exist before this panel wakes.
            itemBar = UIManager.Instance.GameLayer.ItemBar;
        }

        public override void UpdateInspectorCard()
        {
            base.UpdateInspectorCard();
            // Runs after the base card update, sending the selected slot entity with the world
            // position of InspectorCardPoint.
            Event_SendInspectorCardDataFromStoragePanel.Run(SelectedSlotEntity, InspectorCardPoint.position);
        }

        public void SetTitle(string title)
        {
            Title.text = title;
        }

        public void LayoutByColumns(int numColumns)
        {
            // Sets only the grid's constraint, and Unity's layout system applies the new shape on
            // its next rebuild.
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grid.constraintCount = numColumns;
        }

        public void LayoutByRows(int numRows)
        {
            grid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            grid.constraintCount = numRows;
        }

        public void LayoutFlexible()
        {
            // Flexible ignores constraintCount, so a count stored by an earlier LayoutBy call
            // stays set but has no effect.
            grid.constraint = GridLayoutGroup.Constraint.Flexible;
        }

        protected override bool AcceptsInput()
        {
            // The gainedFocusThisFrame check drops input in the frame the panel receives focus, so
            // the press that brought focus here does not also act on a slot.
            return base.AcceptsInput() && HasFocus && gainedFocusThisFrame == false;
        }

        protected override void AfterInventorySetup()
        {
            // Resizes the panel to its children before the icons are fitted, so each icon is
            // scaled against its final parent size.
            FitSize.Fit();
            foreach (GameObject obj in gridItemActive)
            {
                // Each active grid item must have a direct child named "Mask"; its first
                // RectTransform in the children search is the icon rect fitted below.
                var maskRect = obj.transform.Find("Mask").GetComponentInChildren<RectTransform>();
                var maskImage = obj.transform.Find("Mask").GetComponentInChildren<Image>();
                // Scales the icon rect to fit its sprite inside the Mask's parent rect.
                maskRect.GetComponentInChildren<RectTransform>().FitImageWithinParent(maskImage.sprite, maskRect.parent.GetComponent<RectTransform>());
            }
        }

        protected override void OnIsDirty()
        {
            // Pairs view i with inventory slot i, so the inventory must have at least as many
            // slots as there are active grid views.
            for (int i = 0; i < gridItemActive.Count; ++i)
            {
                InventorySlot slot = inventory.Slots[i];
                SetSlotView(gridItemActive[i], slot);
            }
        }

        public override void SelectDown() {
            base.SelectDown();
        }

        protected override void QuickSwap()
        {
            // Nothing happens, not even a sound, for a null or empty slot.
            InventorySlot s = inventory.Slots[selectedIndex];
            if (s == null || s.Quantity < 1)
            {
                return;
            }

            bool pulledSomething = false;
            string itemName = s.ItemName;
            // Captured before the loops below because they reduce the slot's Quantity by one on
            // each pass, while the loop count and CanAddItem checks use the starting amount.
            int ogQuantity = s.Quantity;

            if (inventory.Slots[selectedIndex].Item != null)
            {
                var item = inventory.Slots[selectedIndex].Item;
                item.PlayPickUpSound(Player.Instance.gameObject);

                // Ingredients move as a whole stack: the full ogQuantity is added to the hidden
                // inventory and removed from this slot in a single step.
                if (inventory.Slots[selectedIndex].Item.IsIngredient)
                {
                    RectTransform slotRect = slotRectTransforms[selectedIndex];
                    // Clones the slot's first child under this panel at the slot's position to
                    // serve as the flying icon, leaving the real slot view in place.
                    RectTransform itemRect = Instantiate(slotRect.GetChild(0), slotRect.transform.position, new Quaternion(0,0,0,0), transform) as RectTransform;
                    float animTime = 0.4f;
                    Vector3 targetPosition = UIContainer.Instance.SpellBookClosed.transform.position;
                    // A 0.1 s scale shake, then a 0.4 s InQuad move to the target; SetUpdate(true)
                    // runs both tweens on unscaled time, so they still play while the game is
                    // paused.
                    itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() => {
                        DOTween.To(()=> itemRect.transform.position, x=> itemRect.transform.position = x, targetPosition, animTime).SetUpdate(true).SetEase(Ease.InQuad).OnComplete(()=> {
                            StoreIngredientCallback(itemRect.gameObject);
                        });
                    });

                    // The inventory change happens now, not in the tween callback, so the slot
                    // empties at once while the icon is still in flight.
                    InventoryManager.Instance.AddItem(PlayerCharacter.Instance.HiddenPlayerInventory,
                        inventory.Slots[selectedIndex].Item.name, ogQuantity);
                    InventoryManager.Instance.RemoveQuantityFromSlot(inventory.Slots[selectedIndex], ogQuantity);
                    IsDirty = true;
                    pulledSomething = true;
                    item.PlayPickUpSound(Player.Instance.gameObject);
                    // Returns before the shared ending, so the item bar is not marked dirty and no
                    // nav or cancel sound plays on this path.
                    return;
                }

                // CanAddItem checks the whole ogQuantity against the item bar up front; if it
                // fails, the tool inventory is tried next with the same amount.
                if (!inventory.Slots[selectedIndex].Item.IsIngredient &&
                    InventoryManager.Instance.CanAddItem(itemBar.Inventory, itemName, ogQuantity))
                {
                    // Moves one unit per pass, topping up the first stack of the same name that
                    // still has room, or else claiming the first empty slot.
                    for (int i = 0; i < ogQuantity; i++)
                    {
                        // Searches from index 0 of the item bar for a stack of this name that is
                        // not yet full.
                        var unfilledSlot =
                            InventoryManager.Instance.GetFirstUnfilledSlotByName(0, itemBar.Inventory, s.ItemName);
                        if (unfilledSlot != null)
                        {
                            // The source loses the unit now, but the destination AddItem runs only
                            // in the tween callback about half a second later.
                            s.Quantity -= 1;
                            pulledSomething = true;

                            RectTransform slotRect = slotRectTransforms[selectedIndex];
                            RectTransform itemRect = Instantiate(slotRect.GetChild(0), slotRect.transform.position,
                                new Quaternion(0, 0, 0, 0), transform) as RectTransform;
                            float animTime = 0.4f;
                            // The flying icon aims at the matching item bar slot, found by the
                            // destination slot's Index.
                            Vector3 targetPosition = ItemBar.Instance.SlotRectTransforms[unfilledSlot.Index].transform.position;
                            itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() =>
                                {
                                    DOTween.To(()=> itemRect.transform.position, x=> itemRect.transform.position = x, targetPosition, animTime).SetUpdate(true).SetEase(Ease.InQuad).OnComplete(()=> {
                                        Debug.Log("Add item Code 1");
                                        InventoryManager.Instance.AddItem(unfilledSlot.Inventory, itemName);
                                        Destroy(itemRect.gameObject);
                                    });
                                }
                            );
                        }
                        else
                        {
                            // The empty slot gets the item assigned at once, but its quantity
                            // arrives only through AddItem when the tween ends.
                            var emptySlot = InventoryManager.Instance.GetFirstEmptySlot(itemBar.Inventory);
                            if (emptySlot != null)
                            {
                                // set standard item
                                emptySlot.Item = s.Item;
                                s.Quantity -= 1;
                                pulledSomething = true;

                                RectTransform slotRect = slotRectTransforms[selectedIndex];
                                RectTransform itemRect = Instantiate(slotRect.GetChild(0), slotRect.transform.position,
                                    new Quaternion(0, 0, 0, 0), transform) as RectTransform;
                                float animTime = 0.4f;
                                Vector3 targetPosition = ItemBar.Instance.SlotRectTransforms[emptySlot.Index].transform.position;
                                itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() =>
                                    {
                                        DOTween.To(()=> itemRect.transform.position, x=> itemRect.transform.position = x, targetPosition, animTime).SetUpdate(true).SetEase(Ease.InQuad).OnComplete(()=> {
                                            Debug.Log("Add item Code 2");
                                            InventoryManager.Instance.AddItem(emptySlot.Inventory, itemName);
                                            Destroy(itemRect.gameObject);
                                        });
                                    }
                                );
                            }
                        }
                    }
                }
                else if (!inventory.Slots[selectedIndex].Item.IsIngredient &&
                         InventoryManager.Instance.CanAddItem(PlayerCharacter.Instance.PlayerToolInventory, itemName, ogQuantity))
                {
                    // Same per-unit loop as the item bar path, aimed at the tool inventory; its
                    // icons fly to the closed spell book rather than to a slot.
                    for (int i = 0; i < ogQuantity; i++)
                    {
                        var unfilledSlot = InventoryManager.Instance.GetFirstUnfilledSlotByName(0,
                            PlayerCharacter.Instance.PlayerToolInventory, s.ItemName);
                        if (unfilledSlot != null)
                        {
                            s.Quantity -= 1;
                            pulledSomething = true;

                            RectTransform slotRect = slotRectTransforms[selectedIndex];
                            RectTransform itemRect = Instantiate(slotRect.GetChild(0), slotRect.transform.position,
                                new Quaternion(0, 0, 0, 0), transform) as RectTransform;
                            float animTime = 0.4f;
                            Vector3 targetPosition = UIContainer.Instance.SpellBookClosed.transform.position;
                            itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() =>
                                {
                                    DOTween.To(()=> itemRect.transform.position, x=> itemRect.transform.position = x, targetPosition, animTime).SetUpdate(true).SetEase(Ease.InQuad).OnComplete(()=> {
                                        Debug.Log("Add item Code 1");
                                        InventoryManager.Instance.AddItem(unfilledSlot.Inventory, itemName);
                                        Destroy(itemRect.gameObject);
                                    });
                                }
                            );
                        }
                        else
                        {
                            // The empty tool slot is claimed here with the item; the unit itself
                            // arrives in the tween callback.
                            var emptySlot = InventoryManager.Instance.GetFirstEmptySlot(PlayerCharacter.Instance.PlayerToolInventory);
                            if (emptySlot != null)
                            {
                                // set standard item
                                emptySlot.Item = s.Item;
                                s.Quantity -= 1;
                                pulledSomething = true;

                                RectTransform slotRect = slotRectTransforms[selectedIndex];
                                RectTransform itemRect = Instantiate(slotRect.GetChild(0), slotRect.transform.position,
                                    new Quaternion(0, 0, 0, 0), transform) as RectTransform;
                                float animTime = 0.4f;
                                Vector3 targetPosition = UIContainer.Instance.SpellBookClosed.transform.position;
                                itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() =>
                                    {
                                        DOTween.To(()=> itemRect.transform.position, x=> itemRect.transform.position = x, targetPosition, animTime).SetUpdate(true).SetEase(Ease.InQuad).OnComplete(()=> {
                                            Debug.Log("Add item Code 2");
                                            InventoryManager.Instance.AddItem(emptySlot.Inventory, itemName);
                                            Destroy(itemRect.gameObject);
                                        });
                                    }
                                );
                            }
                        }
                    }
                }
            }

            // Marks both panels dirty even when nothing moved, so both redraw from their current
            // inventory state.
            IsDirty = true;
            itemBar.IsDirty = true;

            // The nav sound plays if at least one unit left the slot; otherwise, such as when
            // neither inventory passed CanAddItem, the cancel sound plays.
            if (pulledSomething) {
                WytchAudio.PlayUINavSound(this.gameObject);
            } else {
                WytchAudio.PostEvent("Play_sfx_ui_cancel", this.gameObject);
            }
        }

        protected override void SingleQuickSwap()
        {
            InventorySlot s = inventory.Slots[selectedIndex];
            var itemName = s.ItemName;
            // Rejects a slot with no item name as well as an empty stack, and neither case plays a
            // sound.
            if (string.IsNullOrEmpty(itemName) || s.Quantity < 1)
            {
                return;
            }

            // A single ingredient goes to the hidden inventory at once, like the stack move in
            // QuickSwap but with a quantity of 1.
            if (s.Item != null && s.Item.IsIngredient)
            {
                RectTransform slotRect = slotRectTransforms[selectedIndex];
                RectTransform itemRect = Instantiate(slotRect.GetChild(0), slotRect.transform.position, new Quaternion(0,0,0,0), transform) as RectTransform;
                float animTime = 0.4f;
                Vector3 targetPosition = UIContainer.Instance.SpellBookClosed.transform.position;
                itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() => {
                    DOTween.To(()=> itemRect.transform.position, x=> itemRect.transform.position = x, targetPosition, animTime).SetUpdate(true).SetEase(Ease.InQuad).OnComplete(()=> {
                        StoreIngredientCallback(itemRect.gameObject);
                    });
                });

                // Only this panel is marked dirty on the ingredient path; the item bar is left
                // alone.
                InventoryManager.Instance.AddItem(PlayerCharacter.Instance.HiddenPlayerInventory,
                    inventory.Slots[selectedIndex].Item.name, 1);
                InventoryManager.Instance.RemoveQuantityFromSlot(inventory.Slots[selectedIndex], 1);
                IsDirty = true;
                WytchAudio.PlayUINavSound(gameObject);
                return;
            }

            // Unlike QuickSwap, non-ingredients try only the item bar, with no tool inventory
            // fallback.
            var unfilledSlot = InventoryManager.Instance.GetFirstUnfilledSlotByName(0,
                itemBar.Inventory, itemName);
            if (unfilledSlot != null)
            {
                // Drops the unit from the source now and adds it to the bar stack when the flight
                // ends.
                s.Quantity -= 1;

                RectTransform slotRect = slotRectTransforms[selectedIndex];
                RectTransform itemRect = Instantiate(slotRect.GetChild(0), slotRect.transform.position,
                    new Quaternion(0, 0, 0, 0), transform) as RectTransform;
                float animTime = 0.4f;
                Vector3 targetPosition = ItemBar.Instance.SlotRectTransforms[unfilledSlot.Index].transform.position;
                itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() =>
                    {
                        DOTween.To(()=> itemRect.transform.position, x=> itemRect.transform.position = x, targetPosition, animTime).SetUpdate(true).SetEase(Ease.InQuad).OnComplete(()=> {
                            InventoryManager.Instance.AddItem(unfilledSlot.Inventory, itemName);
                            Destroy(itemRect.gameObject);
                        });
                    }
                );

                IsDirty = true;
                itemBar.IsDirty = true;
                WytchAudio.PlayUINavSound(gameObject);
                return;
            }
            else
            {
                // Used only when no existing bar stack of this name has room.
                var emptySlot = InventoryManager.Instance.GetFirstEmptySlot(itemBar.Inventory);
                if (emptySlot != null)
                {
                    // set standard item
                    emptySlot.Item = s.Item;
                    s.Quantity -= 1;

                    RectTransform slotRect = slotRectTransforms[selectedIndex];
                    RectTransform itemRect = Instantiate(slotRect.GetChild(0), slotRect.transform.position,
                        new Quaternion(0, 0, 0, 0), transform) as RectTransform;
                    float animTime = 0.4f;
                    Vector3 targetPosition = ItemBar.Instance.SlotRectTransforms[emptySlot.Index].transform.position;
                    itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() =>
                        {
                            DOTween.To(()=> itemRect.transform.position, x=> itemRect.transform.position = x, targetPosition, animTime).SetUpdate(true).SetEase(Ease.InQuad).OnComplete(()=> {
                                InventoryManager.Instance.AddItem(emptySlot.Inventory, itemName);
                                Destroy(itemRect.gameObject);
                            });
                        }
                    );

                    IsDirty = true;
                    itemBar.IsDirty = true;
                    WytchAudio.PlayUINavSound(gameObject);
                    return;
                }
            }

            // Reached only when the item bar has neither a stack with room nor an empty slot.
            WytchAudio.PostEvent("Play_sfx_ui_cancel", this.gameObject);
        }
    }
}
