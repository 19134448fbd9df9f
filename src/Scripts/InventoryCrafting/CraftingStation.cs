using UnityEngine;

namespace Wytchwood
{
    public enum CraftingStationType
    {
        None,
        Cauldron
    }

    // Placed in a scene: recipes needing this station type craft only near it (PlayerCharacter.IsNearCraftingStation).
    public class CraftingStation : MonoBehaviour
    {
        public CraftingStationType CraftingStationType;
    }
}
