/*
 * At Start, gives each slot in Slots a reference back to this inventory and its list position as
 * Index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public class Inventory : MonoBehaviour
    {
        public List<InventorySlot> Slots;

        void Start()
        {
            Initialize();
        }

        public void Initialize()
        {
            // If Slots changes later, Index values stay stale until this runs again.
            for (int i = 0; i < Slots.Count; i++)
            {
                Slots[i].Inventory = this;
                Slots[i].Index = i;
            }
        }
    }
}
