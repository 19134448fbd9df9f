/*
 * Asset type, created from the Create menu, that holds an ordered, reorderable list of fishing
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Wytchwood;

[CreateAssetMenu(fileName = "New Fishing Loot Table", menuName = "Wytchwood/Fishing/Fishing Loot Table")]
public class FishingLootTable : ScriptableObject
{
    [SubjectNerd.Utilities.Reorderable]
    [SerializeField]
    public List<FishingCells> fishes = new List<FishingCells>();
}
