/*
 * Shows one crafting ingredient as its icon and an owned/needed count, choosing border sprites by
 * whether enough of it is owned.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Wytchwood;

public class CraftingIngredientIconDisplay : IconDisplay
{
    public bool owned { get; private set; }

    public void SetValues(InventoryItem item, int amountOwned, int amountNeeded)
    {
        // A null item shows the default display and leaves owned at its previous value.
        if (item == null)
        {
            SetDefaultDisplay();
            return;
        }

        currentEntity = item.Entity;
        currentItem = item;

        SetIcon(currentItem.Sprite);
        SetText(amountOwned.ToString() + "/" + amountNeeded.ToString());
        // Set before SetSelected below, which reads it; e.g. 2 owned of 3 needed gives false and
        // the uninteractable deselected border.
        owned = amountOwned >= amountNeeded;
        SetSelected(false);
        selectable = true;
    }

    public override void SetSelected(bool isSelected)
    {
        selected = isSelected;

        Sprite selectionSprite = owned ? selectedSprite : selectedUnteractableSprite;
        Sprite deselectSprite = owned ? deselectedSprite : deselectedUninteractableSprite;

        if (isSelected)
        {
            borderImage.sprite = selectionSprite;
        }
        else
        {
            borderImage.sprite = deselectSprite;
        }
    }

    /// <summary>
    /// The highlight is cleared whenever the icon is disabled.
    /// </summary>
    private void OnDisable()
    {
        SetHighlighted(false);
    }
}
