namespace Wytchwood
{
    // A slot a recipe would take from, and the quantity it would have left.
    public class CraftingSlotResult
    {
        public InventorySlot Slot;
        public int Quantity;

        public CraftingSlotResult(InventorySlot slot, int quantity)
        {
            Slot = slot;
            Quantity = quantity;
        }
    }
}
