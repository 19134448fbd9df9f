/*
 * Serializable pairing of an inventory item with a quantity.
 */
using UnityEngine;

namespace Wytchwood
{
    [System.Serializable]
    public class Progression
    {
        public InventoryItem item;
        public int quantity;
    }
}
