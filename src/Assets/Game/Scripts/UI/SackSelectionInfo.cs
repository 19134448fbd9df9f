/*
 * Detail panel for the sack's current selection. It shows the name, lore, amount and icon of a
 * SackItem, or blanks everything when that item's slot is empty.
 */
namespace Wytchwood
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A simple component to handle the updating of the UI displaying inventory information.
    /// </summary>
    public class SackSelectionInfo : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI amountText;
        [SerializeField] private TextMeshProUGUI loreText;
        [SerializeField] private Image iconImage;

        public void Awake()
        {
            nameText.text = null;
            amountText.text = null;
            loreText.text = null;
            // Starts with a transparent icon, so nothing shows before the first Initialize.
            iconImage.color = Color.clear;
            iconImage.sprite = null;
        }

        public void Initialize(SackItem sackItem)
        {
            // Emptiness is read from the live slot, while the shown item and amount come from the
            // values SackItem cached in its own Initialize.
            if (sackItem.associatedSlot.IsEmpty)
            {
                this.SetEmpty();
            }
            else
            {
                // Restores full opacity after Awake made the icon clear.
                this.iconImage.color = Color.white;
                this.iconImage.sprite = sackItem.Item.Sprite;
                this.iconImage.gameObject.SetActive(true);
                this.amountText.text = "Amount: " + sackItem.Amount;
                this.nameText.text = sackItem.Item.Entity.GetDisplayNameLocalized();
                this.loreText.text = sackItem.Item.Entity.GetLoreLocalized();
            }

        }

        public void SetEmpty()
        {
            // The colour is reset to white but the icon object is deactivated, so it stays hidden
            // until Initialize activates it again.
            this.iconImage.color = Color.white;
            this.iconImage.sprite = null;
            this.iconImage.gameObject.SetActive(false);
            this.amountText.text = "";
            this.nameText.text = "";
            this.loreText.text = "";
        }
    }
}
