using UnityEngine;
using Wytchwood;
using Wytchwood.Extensions;

/// <summary>
/// Should be used with a Loot Component that has:
/// |  The Loot Table with the Entries to be dropped. 
/// |  Can fire a single drop or manually call it.
/// |  This component 'Interact' Can Make the drop-spawn GameObject also Interact-able.
/// </summary>

[RequireComponent(typeof(Loot))]
[RequireComponent(typeof(LootDropConditions))]
public class DropLootOnInteract : Interactable
{
    public bool destroyOnInteract = false;
    private Loot loot;

    Character character;

    private void Awake()
    {
        loot = GetComponent<Loot>();
        character = GetComponent<Character>();

    }

    public override bool Interact(GameObject otherGameObject, params object[] properties)
    {
        //if loot table is set, allow the creation of items
        if (loot != null)
        {
            // The drop runs before any destroy, while this object and its position still exist.
            LootManager.Instance.Drop(transform.position, loot, gameObject);
        }

        if (destroyOnInteract)
        {
            if (character)
            {
                // A Character is removed through SetToDie instead of Destroy, and the early return
                // keeps the Destroy below from running on it.
                character.SetToDie(false, true);
                return true;
            }

            Destroy(gameObject);
        }

        return true;
    }

    public override bool CanInteract(GameObject otherGameObject)
    {
        if (!base.CanInteract(otherGameObject))
        {
            return false;
        }

        //work out if the loot drop meets conditions
        LootTable lootTable = loot.LootTable;

        // Work out which drops the character may have access to
        foreach (LootTableEntry entry in lootTable.Entries)
        {
            // Check the entry conditions are met, if not then move onto the next entry
            bool conditionsMet = true;

            // The int Random.Range excludes its max, so NumToSpawn 3 gives 1, 2 or 3.
            int numberToSpawn = Random.Range(1, entry.NumToSpawn + 1);

            // Skip entries that can never drop
            if (entry.Chance <= 0)
            {
                conditionsMet = false;
            }

            // Ensure drop conditions are met
            foreach (DropCondition condition in entry.Conditions)
            {
                if (!condition.MeetsCondition(gameObject, lootTable, entry))
                {
                    conditionsMet = false;
                    break;
                }
            }

            // When the component-level conditions fail, the loop stops at once and no later entry
            // is checked, so this returns false.
            if (loot.LootDropConditions != null && !loot.LootDropConditions.MeetsConditions())
            {
                conditionsMet = false;
                break;
            }

            if (conditionsMet)
            {
                // One entry passing all its checks is enough to allow interaction. An empty
                // Entries list gives false.
                return true;
            }
        }
              

        return false;
    }

}
