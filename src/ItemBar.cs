/*
 * Runs the player's item bar as a singleton panel over the player inventory: it builds pooled slot
 * views, keeps them in sync whenever the inventory update event marks it dirty, and drives a
 * separate indicator that shows the selected item's action. While the container screen has focus,
 * quick-swap methods move one unit or a whole stack into the open storage panel. Each moved unit
 * is taken from the source slot at once, and a copy of the slot icon flies to the target slot
 * before the storage inventory receives the item.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace Wytchwood
{
    public class ItemBar : ItemContainerPanel
    {
        /// <summary>
        /// Set by the first ItemBar to be enabled; later instances leave it unchanged.
        /// </summary>
        public static ItemBar Instance { get; private set; }

        private StoragePanel storagePanel;
        private CanvasGroup canvasGroup;
        public ItemBarIndicator indicator;

        public InventoryItem SelectedItem
        {
            get
            {
                InventorySlot itemSlot = SelectedInventorySlot;
                // Null when the selected slot is empty.
                return itemSlot.IsEmpty ? null : itemSlot.Item;
            }
        }

        private void OnEnable()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            canvasGroup = GetComponent<CanvasGroup>();
        }

        /// <summary>
        /// Waits for engine initialization before subscribing to inventory updates, finding the
        /// storage panel and building slots from the player's inventory.
        /// </summary>
        private IEnumerator Start()
        {
            while (!Engine.Instance.IsInitialized)
            {
                yield return new WaitForSeconds(0.01f);
            }

            UIGame.Instance.Event_PlayerInventoryUpdated.AddListener(UIGameEvent_PlayerInventoryUpdated);
            storagePanel = UIManager.Instance.ContainerLayer.StoragePanel;
            SetFromInventory(Player.Instance.Character.Inventory);
        }

        public override void UpdateInspectorCard()
        {
            base.UpdateInspectorCard();
            if (storagePanel != null && storagePanel.isActiveAndEnabled)
            {
                Event_SendInspectorCardDataFromItembar.Run(SelectedSlotEntity, InspectorCardPoint.position, false);
            }
        }

        public void RefreshItemBar()
        {
        }

        public override void GainFocus()
        {
            base.GainFocus();
            UpdateIndicatorActionView();
            if (storagePanel != null && storagePanel.isActiveAndEnabled)
            {
                UpdateInspectorCard();
                Event_SendInspectorCardDataFromItembar.Run(SelectedSlotEntity, InspectorCardPoint.position, false);
            }
        }

        /// <summary>
        /// Builds one view per configured player slot, reusing pooled views before instantiating
        /// new ones. Slot count comes from player settings, not from the inventory, and
        /// inventory.Slots is indexed up to that count. An inventory with no slots builds nothing.
        /// </summary>
        protected override void AddSlots(Inventory inventory)
        {
            if (inventory.Slots.Count == 0)
            {
                return;
            }

            int playerInventorySlots = Engine.Instance.PlayerSettings.playerInventorySlots;
            for (int i = 0; i < playerInventorySlots; ++i)
            {
                GameObject slotView;

                if (gridItemPool.Count == 0)
                {
                    slotView = Instantiate(SlotPrefab, LayoutGroup.transform);
                }
                else
                {
                    slotView = gridItemPool[0];
                    gridItemPool.RemoveAt(0);
                    slotView.SetActive(true);
                }

                gridItemActive.Add(slotView);

                InventorySlot slot = inventory.Slots[i];
                SetupItemBarCursorInteraction(slotView, i);
                SetSlotView(slotView, slot);
                // Keeps slotRectTransforms aligned by index with the slots, which the swap
                // animations use as start points.
                slotRectTransforms.Add(slotView.GetComponent<RectTransform>());
            }

            UpdateSelectionImages();
        }

        public void SetupItemBarCursorInteraction(GameObject buttonObject, int index)
        {
            Button button = buttonObject.GetComponent<Button>();

            // Listeners run in the order added, so the selection index is updated before the
            // indicator moves to it.
            button.onClick.AddListener(() =>
            {
                SetSelectionIndex(index);
            });

            button.onClick.AddListener(() =>
            {
                MoveIndicator();
            });
        }

        protected override bool AcceptsInput()
        {
            // Input is taken only in game, container or inspector focus, while the bar has focus,
            // and not in the same frame focus was gained.
            return (UIManager.Instance.Focus == Focus.GAME || UIManager.Instance.Focus == Focus.CONTAINER || UIManager.Instance.Focus == Focus.INSPECTOR)
                && !gainedFocusThisFrame
                && HasFocus;
        }

        protected override void OnIsDirty()
        {
            // Refreshes only the active views, pairing view i with inventory slot i, then updates
            // the action indicator.
            for (int i = 0; i < gridItemActive.Count; ++i)
            {
                InventorySlot slot = inventory.Slots[i];
                SetSlotView(gridItemActive[i], slot);
            }
            UpdateIndicatorActionView();
        }

        public override void SelectLeft()
        {
            base.SelectLeft();
        }

        public override void SelectUp()
        {
            // Up does nothing in plain game focus. In container focus it hands focus and the
            // inspector card to the storage panel above.
            if (UIManager.Instance.Focus == Focus.GAME)
            {
                return;
            }

            if (UIManager.Instance.Focus == Focus.CONTAINER)
            {
                LoseFocus();
                storagePanel.GainFocus();
                storagePanel.UpdateInspectorCard();
                WytchAudio.PlayUINavSound(gameObject);
            }
        }

        public override void MoveIndicator(bool first = false)
        {
            base.MoveIndicator(first);
            UpdateIndicatorActionView();
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTransform);
        }

        protected override void QuickSwap()
        {
            if (UIManager.Instance.Focus != Focus.CONTAINER)
            {
                return;
            }

            // Moves the whole selected stack into storage, one unit per loop pass.
            InventorySlot source = inventory.Slots[selectedIndex];

            if (source == null || source.Quantity < 1)
            {
                return;
            }

            // The firefly lantern cannot be moved while the player's light is frozen.
            if (string.Equals(source.ItemName, Engine.Instance.SpecialItems.FireflyLantern.name) && Player.Instance.FreezeLight)
            {
                return;
            }

            bool itemTransfered = false;
            string itemname = source.ItemName;
            // The count is captured before the loop because source.Quantity shrinks on each pass;
            // a stack of 3 runs three passes and spawns three flying icons.
            int numberOfItemsToTransfer = source.Quantity;
            for (int i = 0; i < numberOfItemsToTransfer; ++i)
            {
                // Both lookups run again on each pass, and an existing stack of the same item with
                // room is used before an empty slot.
                InventorySlot unfilledSlot = InventoryManager.Instance.GetFirstUnfilledSlotByName(0, storagePanel.Inventory, source.ItemName);
                InventorySlot emptySlot = InventoryManager.Instance.GetFirstEmptySlot(storagePanel.Inventory);

                if (unfilledSlot != null)
                {
                    source.Quantity -= 1;
                    itemTransfered = true;
                    RectTransform sourceRect = slotRectTransforms[selectedIndex];
                    // A copy of the slot's first child, the icon, is parented to the bar so it can
                    // fly independently and is destroyed on arrival.
                    RectTransform itemRect = Instantiate((RectTransform)sourceRect.GetChild(0), sourceRect.transform.position, new Quaternion(0, 0, 0, 0), transform);

                    float animTime = 0.4f;
                    Vector3 targetPosition = storagePanel.SlotRectTransforms[unfilledSlot.Index].transform.position;
                    // SetUpdate(true) runs the shake and flight on unscaled time, so they still
                    // play when the game's time scale is zero.
                    itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() =>
                    {
                        DOTween.To(() => itemRect.position, x => itemRect.position = x, targetPosition, animTime)
                        .SetUpdate(true)
                        .SetEase(Ease.InOutSine)
                        .OnComplete(() =>
                        {
                            // The storage inventory receives the item only when the flight ends,
                            // while the source was already decremented above.
                            InventoryManager.Instance.AddItem(unfilledSlot.Inventory, itemname);
                            Destroy(itemRect.gameObject);
                            storagePanel.IsDirty = true;
                        });
                    });
                }
                else if (emptySlot != null)
                {
                    // In the empty-slot path the item is assigned to the slot at once, while the
                    // unit itself is added after the animation.
                    emptySlot.Item = source.Item;
                    source.Quantity -= 1;
                    itemTransfered = true;

                    RectTransform sourceRect = slotRectTransforms[selectedIndex];
                    RectTransform itemRect = Instantiate((RectTransform)sourceRect.GetChild(0), sourceRect.transform.position, new Quaternion(0, 0, 0, 0), transform);

                    float animTime = 0.4f;
                    Vector3 targetPosition = storagePanel.SlotRectTransforms[emptySlot.Index].transform.position;
                    itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() =>
                    {
                        DOTween.To(() => itemRect.position, x => itemRect.position = x, targetPosition, animTime)
                        .SetUpdate(true)
                        .SetEase(Ease.InOutSine)
                        .OnComplete(() =>
                        {
                            InventoryManager.Instance.AddItem(emptySlot.Inventory, itemname);
                            Destroy(itemRect.gameObject);
                            storagePanel.IsDirty = true;
                        });
                    });
                }
            }
            IsDirty = true;

            // Plays the navigation sound if any unit moved, otherwise the cancel sound.
            if (itemTransfered)
            {
                WytchAudio.PlayUINavSound(gameObject);
            }
            else
            {
                WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
            }
        }



        /// <summary>
        /// Moves a single unit of the selected item into storage, preferring an existing stack with
        /// room and falling back to an empty slot. If neither exists, it only plays the cancel
        /// sound.
        /// </summary>
        protected override void SingleQuickSwap()
        {
            if (UIManager.Instance.Focus != Focus.CONTAINER)
            {
                return;
            }

            InventorySlot source = inventory.Slots[selectedIndex];
            string itemName = source.ItemName;
            // An empty name or zero quantity means there is nothing to move.
            if (string.IsNullOrEmpty(itemName) || source.Quantity < 1)
            {
                return;
            }

            if (string.Equals(itemName, Engine.Instance.SpecialItems.FireflyLantern.name) && Player.Instance.FreezeLight)
            {
                return;
            }

            InventorySlot unfilledSlot = InventoryManager.Instance.GetFirstUnfilledSlotByName(0, storagePanel.Inventory, itemName);

            if (unfilledSlot != null)
            {
                source.Quantity -= 1;

                RectTransform sourceRect = slotRectTransforms[selectedIndex];
                RectTransform itemRect = Instantiate((RectTransform)sourceRect.GetChild(0), sourceRect.transform.position, new Quaternion(0, 0, 0, 0), transform);

                float animTime = 0.4f;
                Vector3 targetPosition = storagePanel.SlotRectTransforms[unfilledSlot.Index].transform.position;
                itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() =>
                {
                    DOTween.To(() => itemRect.position, x => itemRect.position = x, targetPosition, animTime)
                    .SetUpdate(true)
                    .SetEase(Ease.InOutSine)
                    .OnComplete(() =>
                    {
                        InventoryManager.Instance.AddItem(unfilledSlot.Inventory, itemName);
                        Destroy(itemRect.gameObject);
                        storagePanel.IsDirty = true;
                    });
                });

                // Both panels are marked dirty now so the decremented source shows immediately;
                // storage is marked again when the icon lands.
                IsDirty = true;
                storagePanel.IsDirty = true;
                WytchAudio.PlayUINavSound(gameObject);
                return;
            }

            // If there aren't already a stack, move to an empty slot
            InventorySlot emptySlot = InventoryManager.Instance.GetFirstEmptySlot(storagePanel.Inventory);
            if (emptySlot != null)
            {
                emptySlot.Item = source.Item;
                source.Quantity -= 1;

                RectTransform sourceRect = slotRectTransforms[selectedIndex];
                RectTransform itemRect = Instantiate((RectTransform)sourceRect.GetChild(0), sourceRect.transform.position, new Quaternion(0, 0, 0, 0), transform);

                float animTime = 0.4f;
                Vector3 targetPosition = storagePanel.SlotRectTransforms[emptySlot.Index].transform.position;
                itemRect.DOShakeScale(0.1f, 1, 10, 90, true).SetUpdate(true).OnComplete(() =>
                {
                    DOTween.To(() => itemRect.position, x => itemRect.position = x, targetPosition, animTime)
                    .SetUpdate(true)
                    .SetEase(Ease.InOutSine)
                    .OnComplete(() =>
                    {
                        InventoryManager.Instance.AddItem(emptySlot.Inventory, itemName);
                        Destroy(itemRect.gameObject);
                        storagePanel.IsDirty = true;
                    });
                });

                IsDirty = true;
                storagePanel.IsDirty = true;
                WytchAudio.PlayUINavSound(gameObject);
                return;
            }

            WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
        }

        protected override void Confirm()
        {
            // Confirm and cancel are ignored while the inspector has focus.
            if (UIManager.Instance.Focus == Focus.INSPECTOR)
            {
                return;
            }

            AcceptsInput();
        }

        protected override void Cancel()
        {
            if (UIManager.Instance.Focus == Focus.INSPECTOR)
            {
                return;
            }

            base.Cancel();
        }

        public void UpdateIndicatorActionView()
        {
            // A selectedIndex of -1 means no selection, so the indicator is left as it is.
            if (selectedIndex > -1 && inventory != null)
            {
                indicator.SetIndicationActionView(selectedIndex, inventory);
            }
        }

        private void UIGameEvent_PlayerInventoryUpdated()
        {
            IsDirty = true;
        }
    }
}
