/*
 * Moves the player's save state between the running game and JSON. UpdateDataInternal gathers it
 * from Engine and PlayerCharacter.Instance: the current quest and scene, the position, the quest
 * and recipe lists, completed objectives, nonzero objective counters and the four inventories'
 * slot lists. InitObjectFromData writes the recipe, quest and inventory data back onto a
 * PlayerCharacter and links each slot to its InventoryItem by name. Only members marked
 * JsonProperty are serialized, because of OptIn.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Wytchwood
{
    /// <summary>
    /// A saved objective progress count, keyed by the objective's name.
    /// </summary>
    public class ObjectiveCounter
    {
        public string Name;
        public int Count;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class PlayerData : SaveData
    {
        [JsonProperty] public string CurrentQuest;
        [JsonProperty] public string CurrentScene;
        [JsonProperty] public Vector3 PlayerPosition;
        [JsonProperty] public List<string> AddedQuests;
        [JsonProperty] public List<string> ObjectivesComplete;
        [JsonProperty] public List<string> DiscoveredRecipes;
        [JsonProperty] public List<string> ViewedRecipes;
        [JsonProperty] public List<ObjectiveCounter> ObjectiveCounter;
        [JsonProperty] public List<InventorySlot> InventorySlots;
        [JsonProperty] public List<InventorySlot> HiddenInventorySlots;
        [JsonProperty] public List<InventorySlot> QuestItemInventorySlots;
        [JsonProperty] public List<InventorySlot> PlayerToolInventorySlots;

        public PlayerData() { }

        public PlayerData(string uid) : base(uid) { }

        public override bool InitObjectFromData(GameObject gameObject)
        {
            // When the base SaveData rejects the object, this returns false before touching the
            // character.
            if (!base.InitObjectFromData(gameObject))
            {
                return false;
            }

            // GetComponent gives null when the object has no PlayerCharacter, and the next line
            // then throws.
            PlayerCharacter character = gameObject.GetComponent<PlayerCharacter>();
            SetSlots(character.Inventory, InventorySlots);
            SetSlots(character.HiddenPlayerInventory, HiddenInventorySlots);
            SetSlots(character.QuestItemInventory, QuestItemInventorySlots);
            SetSlots(character.PlayerToolInventory, PlayerToolInventorySlots);
            // A list missing from the JSON becomes an empty list rather than null.
            character.DiscoveredRecipes = DiscoveredRecipes ?? new List<string>();
            character.ViewedRecipes = ViewedRecipes ?? new List<string>();
            character.AddedQuests = AddedQuests ?? new List<string>();
            return true;
        }

        static void SetSlots(Inventory inventory, List<InventorySlot> slots)
        {
            // The loaded list object itself becomes the inventory's list, and a null list becomes
            // an empty one. Slots are assigned before Initialize runs.
            inventory.Slots = slots ?? new List<InventorySlot>();
            inventory.Initialize();
            foreach (InventorySlot slot in inventory.Slots)
            {
                // Each slot's Item is looked up by ItemName in Engine.Items. A null or unknown
                // name leaves Item unchanged.
                if (slot.ItemName != null && Engine.Items.TryGetValue(slot.ItemName, out InventoryItem item))
                {
                    slot.Item = item;
                }
            }
        }

        public override void UpdateDataInternal()
        {
            base.UpdateDataInternal();

            PlayerCharacter character = PlayerCharacter.Instance;
            // The quest is stored by its name, and as null when no quest is current.
            CurrentQuest = Engine.Instance.CurrentQuest != null ? Engine.Instance.CurrentQuest.name : null;
            CurrentScene = SceneManager.GetActiveScene().name;
            PlayerPosition = character.transform.position;
            // These lists are copies, so changes the character makes afterward do not alter the
            // gathered data.
            AddedQuests = new List<string>(character.AddedQuests);
            DiscoveredRecipes = new List<string>(character.DiscoveredRecipes);
            ViewedRecipes = new List<string>(character.ViewedRecipes);
            // Only completed objectives are listed, and only counters above zero are kept. An
            // objective at 3 becomes an entry with Count 3, while one at 0 is dropped.
            ObjectivesComplete = Engine.Objectives.Values.Where(o => o.GameSet_Completed).Select(o => o.name).ToList();
            ObjectiveCounter = Engine.Objectives.Values.Where(o => o.GameSet_Counter > 0)
                .Select(o => new ObjectiveCounter { Name = o.name, Count = o.GameSet_Counter }).ToList();
            // Unlike the recipe lists, these are the inventories' own lists rather than copies, so
            // changes made before serializing still show up.
            InventorySlots = character.Inventory.Slots;
            HiddenInventorySlots = character.HiddenPlayerInventory.Slots;
            QuestItemInventorySlots = character.QuestItemInventory.Slots;
            PlayerToolInventorySlots = character.PlayerToolInventory.Slots;
        }
    }
}
