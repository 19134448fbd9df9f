/*
 * Marker components that ItemContainer.Interact reads to choose a transfer direction, then
 * destroys.
 */
using System;
using UnityEngine;

namespace Wytchwood
{
    public class PutHarvestedInStorage : MonoBehaviour
    {

    }

    public class TakeItemFromStorage : MonoBehaviour
    {
        public string ItemName;
        public Type ItemType;
        public int Quantity = 1;
    }
}
