/*
 * Shows the name and action prompt for the item selected on the item bar, and greys the prompt
 * each frame while the item's use condition fails. ItemBar calls SetIndicationActionView with the
 * selected index and inventory, which caches the item's Useable. Update then reads that cached
 * Useable, fades the prompt colors toward enabled or disabled, and plays a sound when the action
 * becomes usable again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Wytchwood
{
    public class ItemBarIndicator : MonoBehaviour
    {
        public GameObject PrimaryAction;
        public TextMeshProUGUI primaryActionText;
        public Image primaryActionImage;

        private Color textStartColor;
        private Color imageStartColor;
        /// <summary>
        /// Grey used for both text and icon while the action cannot be performed.
        /// </summary>
        private Color disabledColor = new Color(0.3f, 0.3f, 0.3f, 1);
        /// <summary>
        /// Tracks the last state so the valid sound plays only on a change from unusable to usable,
        /// not on the first frame.
        /// </summary>
        private bool canPerformAction = true;

        private Useable selectedItem;

        private void Awake()
        {
            // Captures the prompt's designed colors so they can be restored after being greyed.
            textStartColor = primaryActionText.color;
            imageStartColor = primaryActionImage.color;
        }

        private void Update()
        {
            UpdatePrimaryText();
        }

        public void SetIndicationActionView(int index,  Inventory inventory)
        {
            if (inventory.Slots.Count == 0)
            {
                return;
            }

            Text itemNameText = transform.Find("itemname").GetComponent<Text>();
            // The prompt is hidden and the name cleared when the slot is empty or focus is
            // anywhere but game or inspector. The cached Useable is kept, but Update skips it
            // while the prompt is inactive.
            if (inventory.Slots[index].IsEmpty || (UIManager.Instance.Focus != Focus.GAME && UIManager.Instance.Focus != Focus.INSPECTOR))
            {
                PrimaryAction.SetActive(false);
                if (itemNameText != null)
                {
                    itemNameText.text = string.Empty;
                }
                return;
            }

            // Get item from inventory at index
            InventoryItem item = inventory.Slots[index].Item;
            // Items without a Useable component get a null here, which makes SetPrimaryActionView
            // hide the prompt.
            selectedItem = item.GetComponent<Useable>();

            if (itemNameText != null && item != null)
            {
                itemNameText.text = item.Entity.GetDisplayNameLocalized();
            }

            SetPrimaryActionView();
        }

        public void RefreshActionView()
        {
            SetPrimaryActionView();
        }

        private void SetPrimaryActionView()
        {
            if (selectedItem != null)
            {
                string actionPromptText = selectedItem.GetActionPromptTextLocalized();

                primaryActionText.text = actionPromptText;
                PrimaryAction.SetActive(true);
            }
            else
            {
                primaryActionText.text = string.Empty;
                PrimaryAction.SetActive(false);
            }
        }

        private void UpdatePrimaryText()
        {
            // Runs only while the prompt is visible and a Useable is cached.
            if (PrimaryAction.activeInHierarchy && selectedItem != null)
            {
                Color txColor = textStartColor;
                Color imgColor = imageStartColor;

                if (!selectedItem.CheckCondition())
                {
                    txColor = disabledColor;
                    imgColor = disabledColor;

                    if (canPerformAction)
                    {
                        canPerformAction = false;
                    }
                }
                else
                {
                    txColor = textStartColor;
                    imgColor = imageStartColor;

                    if (!canPerformAction)
                    {
                        canPerformAction = true;
                        WytchAudio.PostEvent("Play_sfx_ui_spellcastValid", gameObject);
                    }
                }

                // Lerping halfway each frame moves the color exponentially toward its target:
                // after three frames it has covered 87.5% of the gap, so switches between grey and
                // normal fade instead of snapping.
                primaryActionText.color = Color.Lerp(primaryActionText.color, txColor, 0.5f);
                primaryActionImage.color = Color.Lerp(primaryActionImage.color, imgColor, 0.5f);
            }
        }
    }
}
