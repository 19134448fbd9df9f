/*
 * View for one inventory slot in the sack. Initialize copies a slot's item, quantity and sprite
 * into the widget, or falls back to SetEmpty when the slot is empty. The item and amount are
 * cached at that moment, so later changes to the slot show only after Initialize runs again.
 * Highlight and SetSwap restyle the outline, and CompareTo lets widgets be sorted by their
 * GameObject name.
 */
namespace Wytchwood
{
    using System;
    using DG.Tweening;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Associated with a UI prefab. A simple component associated with a UI prefab to keep track of an inventory item's amount.
    /// </summary>
    public class SackItem : MonoBehaviour, IComparable<SackItem>
    {
        public RectTransform rectTransform;
        [SerializeField] private TextMeshProUGUI amountText;
        [SerializeField] private Image sackImage;
        [SerializeField] private Image outline;
        private Tween punchRotationTween;
        /// <summary>
        /// Copy of the slot quantity taken in Initialize; it does not follow the slot afterwards.
        /// </summary>
        private int amount;
        private InventoryItem item;
        public Inventory associatedInventory;
        public InventorySlot associatedSlot;

        public int slotIndex;

        public int Amount
        {
            get
            {
                return this.amount;
            }
        }

        public InventoryItem Item
        {
            get
            {
                return this.item;
            }
        }

        public void Initialize(int index, InventorySlot slot)
        {
            this.associatedSlot = slot;
            this.associatedInventory = slot.Inventory;
            this.slotIndex = index;

            if (this.associatedSlot.IsEmpty)
            {
                this.SetEmpty(index, slot);
            }
            else
            {
                // The GameObject is renamed to the localized item name, which is the value
                // CompareTo sorts by.
                this.name = slot.Item.Entity.GetDisplayNameLocalized();
                this.item = slot.Item;
                this.amount = slot.Quantity;

                this.sackImage.sprite = slot.Item.Sprite;
                this.sackImage.gameObject.SetActive(true);
                this.amountText.text = this.amount.ToString();
                this.gameObject.SetActive(true);
            }

        }

        public void SetEmpty(int index, InventorySlot slot)
        {
            this.slotIndex = index;
            this.associatedSlot = slot;
            // Besides clearing the view, this also writes to the slot itself, dropping its item
            // and setting its quantity to 0.
            this.associatedSlot.Item = null;
            this.associatedSlot.Quantity = 0;
            this.associatedInventory = slot.Inventory;

            // Empty widgets get an empty name, so string.Compare orders them before any named
            // item.
            this.name = "";
            this.item = null;
            this.amount = 0;

            this.sackImage.sprite = null;
            this.sackImage.gameObject.SetActive(false);
            this.amountText.text = "";
            // The widget is activated in both branches, so empty slots are still shown.
            this.gameObject.SetActive(true);
        }

        public void Highlight(bool highlighted, Color color1, Sprite image)
        {
            this.amountText.color = color1;
            this.outline.sprite = image;

            if (highlighted)
            {
                // Punches the outline 5 degrees about the z axis for half a second.
                // SetUpdate(true) lets it play while Time.timeScale is 0. Only the most recent
                // tween is kept for StopTweens.
                this.punchRotationTween = this.outline.GetComponent<RectTransform>().DOBlendablePunchRotation(Vector3.forward * 5.0f, 0.5f).SetUpdate(true);
            }
        }

        public void SetSwap(Color color)
        {
            this.outline.color = color;
        }

        public int CompareTo(SackItem sackItem)
        {
            // Orders by GameObject name with string.Compare's culture-aware comparison; equal
            // names compare as 0.
            return string.Compare(this.name, sackItem.name);
        }

        public void StopTweens()
        {
            // Stops the punch started by the latest Highlight call that had highlighted set to
            // true.
            this.punchRotationTween.Kill();
        }
    }
}
