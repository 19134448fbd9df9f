namespace Wytchwood
{
    // One slot of the sack (hotbar, tools, ingredients, cursor): shows the slot's item and amount.
    public class SackItemIconDisplay : IconDisplay
    {
        public InventorySlot currentSlot;

        public void SetValues(InventorySlot slot, int slotIndex)
        {
            currentSlot = slot;
            SetIndex(slotIndex);
            if (slot == null || slot.IsEmpty)
            {
                SetDefaultDisplay();
                ShowAmount(false);
                return;
            }
            SetValues(slot.Item);
            SetAmount(slot.Quantity, true);
        }
    }

    // The sack's info panel: name, lore, icon and amount of the selected slot.
    public class SackInfoPanelDisplay : IconDisplay
    {
        public void SetValues(InventorySlot slot)
        {
            if (slot == null || slot.IsEmpty)
            {
                ResetIcon();
                SetDefaultDisplay();
                ShowAmount(false);
                return;
            }
            SetValues(slot.Item);
            SetAmount(slot.Quantity);
        }
    }
}
