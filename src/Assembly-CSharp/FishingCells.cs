/*
 * Serializable inspector pair that ties a bait object to a fish object.
 */
using System;
using UnityEngine;

namespace Wytchwood
{
    [Serializable]
    public class FishingCells
    {
        public GameObject BaitObject;
        public GameObject FishObject;
    }
}
