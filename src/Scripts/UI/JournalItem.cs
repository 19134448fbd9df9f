/*
 * Shows one inventory item in the journal UI by putting its name, passed through
 * StringE.FirstLetterToUpper, in a text label and its sprite in an Image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wytchwood;

namespace Wytchwood
{
    public class JournalItem : MonoBehaviour
    {
        #region Unity Inspector fields
        [SerializeField] private Image itemImage;
        [SerializeField] private TextMeshProUGUI itemNameText;    
        #endregion

        /// <summary>
        /// Each call replaces the label text and the sprite.
        /// </summary>
        public void Initialize(InventoryItem inventoryItem)
        {
            string itemName = inventoryItem.name;
            itemName = StringE.FirstLetterToUpper(itemName);
            itemNameText.text = itemName;
            itemImage.sprite = inventoryItem.Sprite;
        }

    }
}
