/*
 * Asset that references the InventoryItem used as the firefly lantern.
 */
using UnityEngine;

namespace Wytchwood
{
    public class SpecialItems : ScriptableObject
    {
        public InventoryItem FireflyLantern;
    }
}
