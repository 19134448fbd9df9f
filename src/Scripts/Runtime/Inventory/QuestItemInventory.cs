namespace Wytchwood
{
    /// <summary>
    /// Inventory Class for the PlayerCharacter's QuestItem Inventory
    /// </summary>
    public class QuestItemInventory : Inventory
    {
    }
}
