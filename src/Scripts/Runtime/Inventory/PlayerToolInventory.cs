namespace Wytchwood
{
    /// <summary>
    /// Inventory Class for the PlayerCharacter's Tool Inventory
    /// </summary>
    public class PlayerToolInventory : Inventory
    {
    }
}
