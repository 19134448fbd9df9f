/*
 * Declares an Inventory type with no members of its own, so it behaves exactly as Inventory.
 */
using UnityEngine;

namespace Wytchwood
{
    public class HiddenPlayerInventory : Inventory
    {
    }
}
