/*
 * Shows a crafting recipe as an icon. SetValues fills it from a recipe and stores whether the
 * recipe can be crafted. That craftable flag then picks the border sprites in SetSelected and the
 * highlight colour in SetHighlighted, so it must be set before those calls. A null recipe falls
 * back to the unknown-recipe icon.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Wytchwood;
using System;
using System.Linq;

public class CraftingItemIconDisplay : IconDisplay, IComparable<CraftingItemIconDisplay>
{
    [Header("Crafting References")]
    public Image borderFill;
    public Sprite unknownRecipeIcon;

    public bool craftable { get; private set; }

    public void SetValues(Recipe recipe, bool isCraftable)
    {
        if (recipe == null)
        {
            SetDefaultDisplay();
            return;
        }
        
        currentRecipe = recipe;
        currentEntity = recipe.InventoryItem.Entity;
        currentItem = recipe.InventoryItem;
        // Set before SetSelected(false) below, which reads it to choose the interactable or
        // uninteractable border sprite.
        craftable = isCraftable;

        SetIcon(currentItem.Sprite);
        // The amount is the item's count summed over all player inventories, e.g. 2 and 3 give 5.
        SetAmount(PlayerCharacter.Instance.playerInventories.Sum(inventory => InventoryManager.Instance.GetItemCountByName(inventory, currentItem.name)), false);
        SetSelected(false);
        selectable = true;
    }

    public void SetFillAmount(float value)
    {
        // Out-of-range input is clamped, e.g. 1.4 fills the border fully and -0.2 empties it.
        float clampedValue = Mathf.Clamp(value, 0, 1);
        borderFill.fillAmount = clampedValue;
    }

    public override void SetDefaultDisplay()
    {
        SetIcon(unknownRecipeIcon);
        SetAmount(0);
        ShowAmount(false);
        SetSelected(false);
    }

    public override void ResetIcon()
    {
        // Unlike SetDefaultDisplay, this clears references and leaves the selection state
        // unchanged.
        ClearReferences();

        SetIcon(unknownRecipeIcon);
        SetAmount(0);
        ShowAmount(false);
    }

    public override void SetSelected(bool isSelected)
    {
        selected = isSelected;

        Sprite selectionSprite = craftable ? selectedSprite : selectedUnteractableSprite;
        Sprite deselectSprite = craftable ? deselectedSprite : deselectedUninteractableSprite;

        if (isSelected)
        {
            borderImage.sprite = selectionSprite;
        }
        else
        {
            borderImage.sprite = deselectSprite;
        }
    }

    public override void SetHighlighted(bool isHighlighted)
    {
        if (craftable == true)
        {
            highlightBorderImage.color = Engine.Instance.UIColorCollection.CraftingIcons.HighlightedColor;
        }
        else
        {
            highlightBorderImage.color = Engine.Instance.UIColorCollection.CraftingIcons.UnselectableColor;
        }
        base.SetHighlighted(isHighlighted);
    }

    public int CompareTo(CraftingItemIconDisplay craftingitemIcon)
    {
        // Sorts icons by a culture-sensitive comparison of their object names.
        return String.Compare(this.name, craftingitemIcon.name);
    }
}
