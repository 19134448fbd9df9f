using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using MBEvents;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    /// <summary>
    /// This class manages an inventory and provides methods to access inventories.
    /// It doesn't actually manage the memory of inventories. Monobehaviours must own their own inventory, but must respect
    /// the inventory protocols defined here when having their inventory data manipulated by this system.
    /// </summary>
    public class InventoryManager : MonoBehaviour
    {
        public static MBEvent<InventoryItem, Inventory, int> Event_ItemAdded { get; } = new MBEvent<InventoryItem, Inventory, int>();
        public static MBEvent<InventoryItem, Inventory, int> Event_ItemRemoved { get; } = new MBEvent<InventoryItem, Inventory, int>();
        
        public MBEvent<string> Event_SpecialItemAddedToInventory { get; } = new MBEvent<string>();

        /// <summary>
        /// Scratch state for CheckRecipeRequirements, emptied after every call. The two arrays cap
        /// a single query at 50 slots.
        /// </summary>
        private Dictionary<InventorySlot, int> tempIngredientSlots = new Dictionary<InventorySlot, int>(20);
        private Dictionary<InventorySlot, int> tempEdibleSlots = new Dictionary<InventorySlot, int>(20);
        private InventorySlot[] tempQuerySlots = new InventorySlot[50];
        private InventorySlot[] tempInventorySlots = new InventorySlot[50];
        
        public static InventoryManager Instance
        {
            get;
            private set;
        }

        private void Awake()
        {
            // A later instance neither replaces Instance nor registers console commands.
            if (Instance == null)
            {
                Instance = this;
                MBConsole.AddCommandMethod(this, nameof(console_PrintInventory));
                MBConsole.AddCommandMethod(this, nameof(console_SpawnItem)).AutocompleteDelegate = console_ItemDisplayAutoComplete;
                MBConsole.AddCommandMethod(this, nameof(console_GiveProgressionItems));
            }
        }

        List<string> console_ItemDisplayAutoComplete()
        {
            List<string> autoString = new();
          
            foreach (var itemdisp in Engine.ItemsDisplayName)
            {
                var item = itemdisp.Value;
                if (item != null)
                {
                    // Suggestions are display names with spaces removed, and null entries are
                    // skipped.
                    autoString.Add(item.Entity.DisplayName.Replace(" ", ""));
                }
            }

            return autoString;
        }
        
       void console_SpawnItem(string item)
        {
            if(!Engine.ItemsDisplayName.ContainsKey(item))
            {
                MBConsole.AddToConsole("No item display name found:" + item, Color.red);
                return;
            }
            var obj = Instantiate<InventoryItem>(Engine.ItemsDisplayName[item]);
            obj.transform.position = Player.Instance.transform.position;
            var spellAction = obj.GetComponent<SpellAction>();
            if (spellAction != null)
            {
                spellAction.Dropped = true;
            }
            MBConsole.AddToConsole($"Adding item: <color=cyan>{item}</color> ");
        }

        void console_GiveProgressionItems()
        {
            if (!MonoBehaviourSingleton<Engine>.Instance.CurrentObjective)
            {
                MBConsole.AddToConsole($"No Current Objective.", Color.red);
                return;
            }

            WytchQuestObjective obj = MonoBehaviourSingleton<Engine>.Instance.CurrentObjective;

            List<WytchQuestObjective> checkObjectives = new List<WytchQuestObjective>();
            checkObjectives.Add(obj);

            foreach (var subobj in obj.SubObjectives)
            {
                // Only subobjectives that are not yet completed and can currently be shown are
                // included.
                if (subobj.GameSet_Completed == false && subobj.CanBeShown())
                {
                    checkObjectives.Add(subobj);
                }
            }

            List<InventorySlot> progItems = new List<InventorySlot>();

            foreach (var co in checkObjectives)
            {
                foreach (var ci in co.CompleteOnAllItemsObtained)
                {
                    // Each required item yields one unit. The progression item yields its
                    // configured quantity. The slots have no inventory and only carry item and
                    // quantity to the drop below.
                    progItems.Add(new InventorySlot(null, ci, 0));
                }

                foreach (var ci in co.CompleteOnAnyItemObtained)
                {
                    progItems.Add(new InventorySlot(null, ci, 0));
                }

                if (co.progression.quantity > 0)
                {
                    progItems.Add(new InventorySlot(null, co.progression.item, 0, co.progression.quantity));
                }
  
            }
            
            if(progItems.Count == 0)
            {
                MBConsole.AddToConsole($"No items required for current objective", Color.red);
                return;
            }

            foreach (var invslot in progItems)
            {
                // Items are dropped at the player's position rather than added to an inventory.
                LootManager.Instance.Drop(Player.Instance.transform.position, invslot.Item.gameObject, invslot.Quantity, false);
            }

            MBConsole.AddToConsole($"Dropping items to complete: <color=cyan>{obj}</color> ");


        }
        
        void console_PrintInventory()
        {
            MBConsole.AddToConsole("Player Inventory =========================== ", Color.green);

            HiddenPlayerInventory playerInventory = Player.Instance.Character.HiddenPlayerInventory;

            if (playerInventory == null || playerInventory.Slots.Count < 1)
            {
                MBConsole.AddToConsole("Player Inventory empty or null!!", Color.red);
                return;
            }
            
            foreach (InventorySlot inventorySlot in playerInventory.Slots)
            {
                MBConsole.AddToConsole("   " + inventorySlot.ItemName +", "+ inventorySlot.Quantity, Color.green);
            }
        }
        
        
        /// <summary>
        /// Test if the inventory contains an item by name, only checking the first instance of the item found in slot in the inventory
        /// </summary>
        /// <param name="inventory"></param>
        /// <param name="itemName"></param>
        public bool HasItem(Inventory inventory, string itemName)
        {
            // Matches the game object name, not the display name.
            return GetFirstSlotByName(inventory, itemName) != null;
        }


        public bool HasAnyItem(Inventory inventory)
        {
            bool hasItem = false;
            foreach (InventorySlot slot in inventory.Slots)
            {
                if (!slot.IsEmpty)
                {
                    hasItem = true;
                    break;
                }
            }

            return hasItem;
        }
        

        
        /// <summary>
        /// Get the first inventory slot holding an item
        /// </summary>
        /// <param name="inventory"></param>
        /// <param name="item"></param>
        public InventorySlot GetSlot(Inventory inventory, InventoryItem item)
        {
            foreach (InventorySlot slot in inventory.Slots)
            {
                if (slot.Item == item)
                {
                    return slot;
                }
            }

            return null;
        }
        
        
        /// <summary>
        /// Get the quantity of an item in the first slot holding it in each inventory
        /// </summary>
        public int GetNumberOfItem(List<Inventory> inventories, string itemName)
        {
            // Only the first matching slot in each inventory counts. Example: one inventory with
            // stacks of 3 and 2 of the same item gives 3, while GetItemCountByName gives 5.
            int count = 0;
            foreach (var inventory in inventories)
            {
                if (GetFirstSlotByName(inventory, itemName) != null)
                {
                    count += GetFirstSlotByName(inventory, itemName).Quantity;
                }
            }

            return count;
        }
        
        /// <summary>
        /// Get the quantity of an item in the first slot holding it in each inventory
        /// </summary>
        public int GetNumberOfItem(Inventory[] inventories, string itemName)
        {
            List<Inventory> invs = new List<Inventory>(inventories);
            return GetNumberOfItem(invs, itemName);
        }
        
        
        /// <summary>
        /// Get the first inventory slot containing an item of the type, ex: GetFirstSlotByType&lt;Lantern&gt;(inv) returns the first slot holding a lantern.
        /// </summary>
        /// <param name="inventory"></param>
        public InventorySlot GetFirstSlotByType<T> (Inventory inventory) where T : MonoBehaviour
        {
            foreach (InventorySlot slot in inventory.Slots)
            {
                if (slot.IsEmpty == false && slot.Item.GetComponent<T>() != null)
                {
                    return slot;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Get the first inventory slot for an item
        /// </summary>
        /// <param name="inventory"></param>
        /// <param name="itemName"></param>
        /// <param name="useDescriptiveName">uses itemDescriptiveName as the item name, if false uses game object name</param>
        public InventorySlot GetFirstSlotByName(Inventory inventory, string itemName, bool useDescriptiveName = false)
        {
            foreach (InventorySlot slot in inventory.Slots)
            {
                if (slot.IsEmpty)
                {
                    continue;
                }

                string name = (useDescriptiveName ? slot.Item.Entity.DisplayName : slot.Item.name);

                if (itemName == name)
                {
                    return slot;
                }
            }

            return null;
        }
        
        
        /// <summary>
        /// Get the first item in an inventory of the type, ex: GetFirstItemByType&lt;GroundPickup&gt;(inv) returns first GroundPickup in an inventory
        /// </summary>
        /// <param name="inventory"></param>
        public T GetFirstItemByType<T>(Inventory inventory) where T : MonoBehaviour
        {
            foreach (InventorySlot slot in inventory.Slots)
            {
                if (slot.IsEmpty)
                {
                    continue;
                }

                T comp = slot.Item.GetComponent<T>();
                
                if (comp != null)
                    return comp;
            }

            return null;
        }
        
        
        /// <summary>
        /// Returns the next matching inventory slot that is not full yet. So if a crafting recipe requires a quantity more than one of an item that doesnt stack,
        /// first iteration will fail with the returned slot and startingSlotIndex should be incremented.
        /// </summary>
        /// <param name="startingSlotIndex">start looking for slot at this index</param>
        /// <param name="inventory">inventory to look for item in</param>
        /// <param name="itemName">name of item</param>
        /// <param name="useDescriptiveName">use item's descriptive name instead of game object name</param>
        public InventorySlot GetFirstUnfilledSlotByName(int startingSlotIndex, Inventory inventory, string itemName, bool useDescriptiveName = false)
        {
            // An index past the end logs an error and returns null. A match is returned only if
            // its stack is not full.
            if (startingSlotIndex > inventory.Slots.Count - 1)
            {
                Debug.LogError("Trying to access a slot outside the bounds of the inventory");
                return null;
            }
            
            for (int i = startingSlotIndex; i < inventory.Slots.Count; i++)
            {
                InventorySlot slot = inventory.Slots[i];
                
                if (slot.IsEmpty)
                {
                    continue;
                }

                string name = (useDescriptiveName ? slot.Item.Entity.DisplayName : slot.Item.name);
            
                if (itemName == name && !slot.IsFull)
                {
                    return slot;
                }
            }

            return null;
        }
        
        
        /// <summary>
        /// Get the first inventory slot for an empty slot
        /// </summary>
        /// <param name="inventory"></param>
        public InventorySlot GetFirstEmptySlot(Inventory inventory)
        {
            foreach (InventorySlot slot in inventory.Slots)
            {
                if (slot.IsEmpty)
                {
                    return slot;
                }
            }

            return null;
        }


        /// <summary>
        /// Get all items in the inventory by type into passed in results array.
        /// </summary>
        /// <param name="results"></param>
        /// <typeparam name="T"></typeparam>
        public int GetAllByType<T> (List<InventorySlot> slots, T[] results)
        {
            // Fills results from index 0 and stops once the array is full, returning the number
            // written. Entries past that count keep whatever they held before.
            int maxResults = results.Length;
            int index = 0;

            foreach (InventorySlot slot in slots)
            {
                if (slot.IsEmpty)
                    continue;
                
                T comp = slot.Item.GetComponent<T>();
                if (comp != null)
                {
                    results[index++] = comp;

                    if (index == maxResults)
                        break;
                }
            }

            return index;
        }
        
        
        /// <summary>
        /// Same capping rule as GetAllByType: at most results.Length slots, and the return value is
        /// how many were written.
        /// </summary>
        public int GetAllSlotsByType<T>(List<InventorySlot> slots, InventorySlot[] results) where T: MonoBehaviour
        {
            int maxResults = results.Length;
            int index = 0;

            foreach (InventorySlot slot in slots)
            {
                if (slot.IsEmpty)
                    continue;
                
                if (slot.Item.GetComponent<T>() != null)
                {
                    results[index++] = slot;
                }

                if (index == maxResults)
                    break;
            }

            return index;
        }
        
        /// <summary>
        /// Get all slots by item name into passed in results array.
        /// </summary>
        /// <param name="results"></param>
        public int GetAllSlotsByName (List<InventorySlot> slots, string itemName, InventorySlot[] results, bool useDescriptiveName = false)
        {
            // Same capping rule: at most results.Length slots, and the return value is how many
            // were written.
            int maxResults = results.Length;
            int index = 0;
            
            foreach (InventorySlot slot in slots)
            {
                if (slot.IsEmpty)
                    continue;

                string name = (useDescriptiveName ? slot.Item.Entity.DisplayName : slot.Item.name);
                
                if (itemName == name)
                {
                    results[index++] = slot;
                }

                if (index == maxResults)
                    break;
            }

            return index;
        }
        
        /// <summary>
        /// get the number of items in the inventory by item name.
        /// </summary>
        public int GetItemCountByName(Inventory inventory, string itemName, bool useDescriptiveName = false)
        {
            int count = 0;
            
            foreach (var slot in inventory.Slots)
            {
                if (slot.IsEmpty == false)
                {
                    string name = (useDescriptiveName ? slot.Item.Entity.DisplayName : slot.Item.name);
                    
                    if (itemName == name)
                    {
                        // Sums every matching slot, so split stacks add up.
                        count += slot.Quantity;
                    }
                }
            }
            
            return count;
        }


        public bool Contains(Inventory inventory, bool useDescriptiveName, bool all, params string[] itemNames)
        {
            // With all false, returns true on the first name found, and false if none is found.
            // With all true, every name must be found at least once. A name listed twice counts
            // twice and is satisfied by one slot. An empty name list returns true.
            int numToBeFound = 0;
            
            for (int i = 0; i < itemNames.Length; i++)
            {
                foreach (var slot in inventory.Slots)
                {
                    if (slot.IsEmpty == false)
                    {
                        string name = (useDescriptiveName ? slot.Item.Entity.DisplayName : slot.Item.name);
                        if (itemNames[i] == name)
                        {
                            numToBeFound++;
                            
                            if(all)
                                break;

                            return true;
                        }
                    }
                }
            }
            
            if(numToBeFound == itemNames.Length)
                return true;
            
            return false;
        }


        public bool Contains(string itemName, bool useDescriptiveName, params Inventory[] inventories)
        {
            for (int i = 0; i < inventories.Length; i++)
            {
                foreach (var slot in inventories[i].Slots)
                {
                    if (slot.IsEmpty == false)
                    {
                        string name = (useDescriptiveName ? slot.Item.Entity.DisplayName : slot.Item.name);
                        if (itemName == name)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        
        public bool Contains(string itemName, int quantity, bool useDescriptiveName, params Inventory[] inventories)
        {
            for (int i = 0; i < inventories.Length; i++)
            {
                foreach (var slot in inventories[i].Slots)
                {
                    if (slot.IsEmpty == false)
                    {
                        string name = (useDescriptiveName ? slot.Item.Entity.DisplayName : slot.Item.name);
                        // The quantity must sit in a single slot, because stacks are not combined.
                        // Example: two slots of 3 don't satisfy a quantity of 5.
                        if (itemName == name && slot.Quantity >= quantity)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public int GetItemCountByType<T>(Inventory inventory) where T : MonoBehaviour
        {
            int quantity = 0;
            
            foreach (var slot in inventory.Slots)
            {
                if (slot.IsEmpty == false && slot.Item.GetComponent<T>() != null)
                {
                    quantity += slot.Quantity;
                }
            }
            
            return quantity;
        }

       

        
        /// <summary>
        /// Checks whether you can add an item to the inventory. Returns false if the inventory can't hold add items.
        /// </summary>
        /// <param name="inventory"></param>
        /// <param name="itemName"></param>
        /// <param name="quantity"></param>
        /// <param name="startingItem"></param>
        /// <returns></returns>
        public bool CanAddItem(Inventory inventory, string itemName, int quantity = 1, int preferredSlotIndex = -1, bool startingItem = false)
        {
            InventorySlot slot = null;

            bool addedItem = false;

            // Quest and hidden inventories append a new slot when none fits, so they always
            // accept.
            if (inventory is QuestItemInventory)
            {
                return true;
            }

            if (inventory is HiddenPlayerInventory)
            {
                return true;
            }
            
            // keep looking for unfilled slots until quantity is zero, or until no empty slots can be found.
            slot = GetFirstUnfilledSlotByName(0, inventory, itemName);
            while (slot != null)
            {
                int nextUnfilledSlotIndex = inventory.Slots.IndexOf(slot) + 1;
                
                // A stack that can't take the whole quantity is skipped, because quantity is never
                // split across stacks. Example: MaxStack 10, a stack of 8 and a quantity of 3
                // gives 11, so the search moves on. The 3 then go as one stack to the preferred
                // slot or an empty slot.
                if (slot.Quantity + quantity > slot.Item.MaxStack)
                {
                    // There's not enough space in the slot, so find another slot that contains the same item.
                    if (nextUnfilledSlotIndex > inventory.Slots.Count - 1)
                    {
                        break;
                    }

                    slot = GetFirstUnfilledSlotByName(nextUnfilledSlotIndex, inventory, itemName);
                }
                else
                {
                    // The slot can hold the quantity
                    addedItem = true;
                    break;
                }
                
            }
            
            // The next option to check is for preferredSlotIndex.
            if (!addedItem)
            {
                // The preferred slot is used only when it is empty or already holds the same item
                // with room for the whole quantity.
                if (preferredSlotIndex > -1 && preferredSlotIndex < inventory.Slots.Count)
                {
                    slot = inventory.Slots[preferredSlotIndex];

                    if (slot.IsEmpty)
                    {
                        addedItem = true;
                    }
                    else if (slot.ItemName == itemName && slot.Quantity + quantity <= slot.Item.MaxStack)
                    {
                        addedItem = true;
                    }
                }
            }

            // no unfilled match was found, so find an empty slot
            if (!addedItem)
            {
                //no more spots were found so find an empty spot
                slot = GetFirstEmptySlot(inventory);

                if (slot != null)
                {
                    addedItem = true;
                }
            }
            
            // Follows the same placement order as the general path of AddItem, without changing
            // any slot.
            return addedItem;
        }

        /// <summary>
        /// Adds an item to the inventory
        /// </summary>
        /// <param name="inventory">The inventory to add the item to</param>
        /// <param name="itemName">The name of the game object for the item (case-sensitive)</param>
        /// <param name="quantity">The amount of this item to add.</param>
        /// <param name="startingItem">True to add the item without running the added-item events</param>
        /// <returns>True if the item was added, False otherwise</returns>
        public bool AddItem(Inventory inventory, string itemName, int quantity = 1, int preferredSlotIndex = -1, bool startingItem = false)
        {
            InventoryItem item = Engine.Items[itemName].GetComponent<InventoryItem>();
          
            InventorySlot slot = null;
            
            Debug.Log("Added to " + inventory.name + " Inventory: " + itemName);
            
            bool addedItem = false;

            if (inventory is QuestItemInventory)
            {
                QuestItemInventory questInventory = inventory as QuestItemInventory;

                //first check for existing
                slot = GetFirstSlotByName(questInventory, itemName);
                
                // A quest item already held keeps its quantity. A repeat add changes no slot but
                // still fires the added events below.
                if (slot != null)
                {
                    //do nothing but set added to true
                    addedItem = true;
                }

                //no more spots were found so make a new one
                if (!addedItem)
                {
                    // The index is set to the current count before Add, so it equals the slot's
                    // position in the list.
                    InventorySlot newSlot = new InventorySlot(questInventory, questInventory.Slots.Count);
                    questInventory.Slots.Add(newSlot);

                    slot = newSlot;
                    slot.Item = item;
                    slot.Quantity = quantity;
                    addedItem = true;
                }
                
                // Starting items return before the events, recipe discovery and the objective
                // check.
                if(startingItem)
                    return addedItem;

                if (addedItem)
                {
                    Event_SpecialItemAddedToInventory.Run(itemName);
                    Event_ItemAdded.Run(item, inventory, quantity);
                   
                }
                MonoBehaviourSingleton<Engine>.Instance.CheckOpenObjectiveItems();
                return addedItem;
            }

            if (inventory is HiddenPlayerInventory)
            {
                HiddenPlayerInventory playerInventory = inventory as HiddenPlayerInventory;
                
                //first check for existing
                slot = GetFirstSlotByName(playerInventory, itemName);
                
                // Hidden and tool inventories stack onto the first slot of the same name without
                // checking MaxStack. They append a slot when no empty one exists, so they never
                // drop items.
                if (slot != null)
                {
                    slot.Quantity += quantity;
                    addedItem = true;
                }
                
                //then check for empty spot
                if (!addedItem)
                {
                    //no more spots were found so find an empty spot
                    slot = GetFirstEmptySlot(playerInventory);
                    
                    if (slot != null)
                    {
                        slot.Item = item;
                        slot.Quantity = quantity;
                        addedItem = true;
                    }
                }

                //no more spots were found so make a new one
                if (!addedItem)
                {
                    InventorySlot newSlot = new InventorySlot(playerInventory, playerInventory.Slots.Count);
                    playerInventory.Slots.Add(newSlot);

                    slot = newSlot;
                    slot.Item = item;
                    slot.Quantity = quantity;
                    addedItem = true;
                }
                
                if(startingItem)
                    return addedItem;

                if (addedItem)
                {
                    Event_ItemAdded.Run(item, inventory, quantity);
                    Event_SpecialItemAddedToInventory.Run(itemName);
                    AddToRecipes(item);
                }
                MonoBehaviourSingleton<Engine>.Instance.CheckOpenObjectiveItems();
                return addedItem;
            }

            if (inventory is PlayerToolInventory)
            {
                PlayerToolInventory playerInventory = inventory as PlayerToolInventory;
                
                //first check for existing
                slot = GetFirstSlotByName(playerInventory, itemName);
                
                if (slot != null)
                {
                    slot.Quantity += quantity;
                    addedItem = true;
                }
                
                //then check for empty spot
                if (!addedItem)
                {
                    //no more spots were found so find an empty spot
                    slot = GetFirstEmptySlot(playerInventory);
                    
                    if (slot != null)
                    {
                        slot.Item = item;
                        slot.Quantity = quantity;
                        addedItem = true;
                    }
                }

                //no more spots were found so make a new one
                if (!addedItem)
                {
                    InventorySlot newSlot = new InventorySlot(playerInventory, playerInventory.Slots.Count);
                    playerInventory.Slots.Add(newSlot);

                    slot = newSlot;
                    slot.Item = item;
                    slot.Quantity = quantity;
                    addedItem = true;
                }
                
                if(startingItem)
                    return addedItem;

                if (addedItem)
                {
                    Event_ItemAdded.Run(item, inventory, quantity);
                    Event_SpecialItemAddedToInventory.Run(itemName);
                    AddToRecipes(item);
                }
                MonoBehaviourSingleton<Engine>.Instance.CheckOpenObjectiveItems();
                return addedItem;
            }
            
            // keep looking for unfilled slots until quantity is zero, or until no empty slots can be found.
            slot = GetFirstUnfilledSlotByName(0, inventory, itemName);
            while (slot != null)
            {
                int nextUnfilledSlotIndex = inventory.Slots.IndexOf(slot) + 1;
                
                // increment slot stack
                if (slot.Quantity + quantity > slot.Item.MaxStack)
                {

                    // There's not enough space in the slot, so find another slot that contains the same item.
                    if (nextUnfilledSlotIndex > inventory.Slots.Count - 1)
                    {
                        break;
                    }

                    slot = GetFirstUnfilledSlotByName(nextUnfilledSlotIndex, inventory, itemName);
                }
                else
                {
                    // The slot can hold the quantity
                    slot.Quantity += quantity;
                    slot.UIPop = true; 
                    addedItem = true;
                    break;
                }
            }
            
            // The next option to check is for preferredSlotIndex.
            if (!addedItem)
            {
                if (preferredSlotIndex > -1 && preferredSlotIndex < inventory.Slots.Count)
                {
                    slot = inventory.Slots[preferredSlotIndex];

                    if (slot.IsEmpty)
                    {
                        slot.Item = item;
                        slot.Quantity = quantity;
                        slot.UIPop = true; 
                        addedItem = true;
                    }
                    else if (slot.ItemName == itemName && slot.Quantity + quantity <= slot.Item.MaxStack)
                    {
                        slot.Quantity += quantity;
                        slot.UIPop = true; 
                        addedItem = true;
                    }
                }
            }

            // no unfilled match was found, so find an empty slot
            if (!addedItem)
            {
                //no more spots were found so find an empty spot
                slot = GetFirstEmptySlot(inventory);

                if (slot != null)
                {
                    slot.Item = item;
                    slot.Quantity = quantity;
                    slot.UIPop = true; 
                    addedItem = true;
                }
            }

            if (!addedItem)
            {
                //no more spots were found so drop item
                UIGame.AddConsoleMessage("Inventory full!", "");
                // When nothing fits, the item is dropped at the inventory's position and the
                // method still returns true. The return value therefore doesn't signal a full
                // inventory; CanAddItem is the check for that.
                LootManager.Instance.Drop(inventory.gameObject.transform.position, item.gameObject, quantity, false);
                addedItem = true;
            }

            // Events and recipe discovery run only for an inventory on the player's game object,
            // after the item has been placed or dropped.
            if (addedItem && inventory.gameObject == Player.Instance.gameObject)
            {
                Event_SpecialItemAddedToInventory.Run(itemName);
                
                UIGame.Instance.Event_PlayerInventoryUpdated.Run();

                AddToRecipes(item);
                
                Event_ItemAdded.Run(item, inventory, quantity);
            }
            
            MonoBehaviourSingleton<Engine>.Instance.CheckOpenObjectiveItems();
            return addedItem;
        }
        
        /// <summary>
        /// Removes a quantity from the first slot holding the named item.
        /// </summary>
        /// <param name="inventory"></param>
        /// <param name="itemName"></param>
        /// <param name="quantity"></param>
        public void RemoveQuantityFromSlotByName(Inventory inventory, string itemName, int quantity, bool useDescriptiveName = false)
        {
           
            InventorySlot slot = GetFirstSlotByName(inventory, itemName, useDescriptiveName);
            
            if (slot == null)
            {
                Debug.LogError(inventory + ": Couldn't find slot with item named " + itemName);
                return;
            }
            
            RemoveQuantityFromSlot(slot, quantity);
        }


        public void RemoveQuantityFromSlot(InventorySlot slot, int quantity)
        {
            //this needs to be called before we decrement to zero
            string itemName = slot.ItemName;
            InventoryItem item = slot.Item;
            Inventory inv = slot.Inventory;
            
            // Removing more than the slot holds logs an error and leaves the slot unchanged.
            if (slot.Quantity - quantity < 0)
            {
                Debug.LogError(inv + ": Trying to remove more items than exists in slot.");
                return;
            }

            slot.Quantity -= quantity;

            Event_ItemRemoved.Run(item, inv, quantity);
            UIGame.Instance.ItemBar.UpdateSelectionImages();

            if (inv.gameObject == Player.Instance.gameObject)
            {
                UIGame.Instance.Event_PlayerInventoryUpdated.Run();
                
               
                if (string.Equals(itemName, MonoBehaviourSingleton<Engine>.Instance.SpecialItems.FireflyLantern.name))
                {
                    // The lamp-removed event fires only when this removal empties the player's
                    // lantern slot.
                    if (slot.Quantity < 1)
                    {
                        Player.Instance.Event_LampRemoved.Run();
                    }
                }

            }

            if (MonoBehaviourSingleton<Engine>.Instance.CurrentObjective)
            {
                UIGame.Instance.questInfoUpdate.InitializeCurrentTrackedObjective(MonoBehaviourSingleton<Engine>.Instance.CurrentObjective);
            }
        }

        public bool CheckRecipeRequirements(Inventory inventory, Recipe recipe, List<CraftingSlotResult> ingredientSlotResults = null, List<CraftingSlotResult> edibleSlotResults = null)
        {
            return CheckRecipeRequirements(new List<Inventory>() {inventory}, recipe, ingredientSlotResults, edibleSlotResults);
        }
        
        public bool HasIngredientsForRecipe(List<Inventory> inventories, Recipe recipe)
        {

            Dictionary<string, int> ingredientsNeeded = recipe.GetRequiredIngredients();

            bool hasAll = true;
            
            foreach (string needItem in ingredientsNeeded.Keys)
            {
                int totalNeed = ingredientsNeeded[needItem];

                // Counts across all slots of all inventories. Edibles are not considered here,
                // unlike in CheckRecipeRequirements.
                if (inventories.Sum(inv => GetItemCountByName(inv, needItem)) < totalNeed)
                {
                    hasAll = false;
                }
            }
            
            return hasAll;
        }
        
        public bool HasIngredientsForRecipe(Inventory[] inventories, Recipe recipe)
        {

            Dictionary<string, int> ingredientsNeeded = recipe.GetRequiredIngredients();

            bool hasAll = true;
            
            foreach (string needItem in ingredientsNeeded.Keys)
            {
                int totalNeed = ingredientsNeeded[needItem];

                if (inventories.Sum(inv => GetItemCountByName(inv, needItem)) < totalNeed)
                {
                    hasAll = false;
                }
            }
            
            return hasAll;
        }
        

        /// <summary>
        /// Check if the inventories have all the ingredients and edibles needed to build a given recipe. Return true or false.
        /// On success, the slots to change and their remaining quantities are written to the result lists.
        /// </summary>
        public bool CheckRecipeRequirements(List<Inventory> inventories, Recipe recipe, List<CraftingSlotResult> ingredientSlotResults = null, List<CraftingSlotResult> edibleSlotResults = null)
        {
            
            Dictionary<string, int> ingredientsNeeded = recipe.GetRequiredIngredients();
            int numEdiblesNeeded = recipe.GetNumberOfRequiredEdibles();

            
            //if we have all ingredients required, we could still fail.
            bool hasAll = true;
            
            foreach (string needItem in ingredientsNeeded.Keys)
            {
                int totalNeed = ingredientsNeeded[needItem];

                //iterate through each slot containing this item and compare the quantity
                int numSlots = 0;

                // Gathers every slot holding this ingredient into tempQuerySlots, in inventory
                // order and then slot order. Earlier slots are used up first.
                foreach (Inventory inventory in inventories)
                {
                    int found = GetAllSlotsByName(inventory.Slots, needItem, tempInventorySlots);
                    // The query buffer holds at most 50 slots across all inventories. Matches
                    // beyond that are dropped, and their quantities never count toward the need.
                    // tempInventorySlots caps each inventory at 50 as well.
                    found = Mathf.Min(found, tempQuerySlots.Length - numSlots);
                    Array.Copy(tempInventorySlots, 0, tempQuerySlots, numSlots, found);
                    numSlots += found;
                }
                
                // Every matching slot is recorded with the quantity it would keep. Example: a need
                // of 5 with slots of 3 and 4 leaves the first at 0 (need drops to 2) and the
                // second at 2. Slots reached after the need is met keep their full quantity and
                // are filtered out when results are written.
                for (int i = 0; i < numSlots; i++)
                {
                    InventorySlot slot = tempQuerySlots[i];
                    int quant = slot.Quantity;

                    if (totalNeed > 0)
                    {
                        if (slot.Quantity > totalNeed)
                        {
                            quant = slot.Quantity - totalNeed;
                            totalNeed = 0;
                        }
                        else
                        {
                            quant = 0;
                            totalNeed -= slot.Quantity;
                        }  
                    }

                    
                    // Dictionary.Add throws on a repeated key, so each inventory must appear only
                    // once in the list. Otherwise its slots would be added twice.
                    tempIngredientSlots.Add(slot, quant);
                }
                
                // if we couldn't cover the quantity needed with the slots we have then we fail.
                if (totalNeed > 0)
                {
                    hasAll = false;
                    break;
                }
            }

            // Every exit must pass through CheckRecipeRequirementsCleanup. The scratch
            // dictionaries and buffer are fields shared by all calls, and leftover entries would
            // make the next call's Add throw or count stale slots.
            if (!hasAll)
            {
                CheckRecipeRequirementsCleanup();
                return false;
            }
            
            if (numEdiblesNeeded > 0)
            {
                //process how many slots that would take
                int numEdibleNeeded = numEdiblesNeeded;

                int numSlots = 0;

                foreach (Inventory inventory in inventories)
                {
                    int found = GetAllSlotsByType<Food>(inventory.Slots, tempInventorySlots);
                    found = Mathf.Min(found, tempQuerySlots.Length - numSlots);
                    Array.Copy(tempInventorySlots, 0, tempQuerySlots, numSlots, found);
                    numSlots += found;
                }

                for (int i = 0; i < numSlots; i++)
                {
                    InventorySlot slot = tempQuerySlots[i];
                    
                    //food that is already used as an ingredient only offers what is left over from the ingredients.
                    if (!tempIngredientSlots.ContainsKey(slot))
                    {
                        if (slot.Quantity <= 0)
                        {
                            Debug.LogError("Found an inventory slot with zero quantity. This shouldn't happen.");
                            CheckRecipeRequirementsCleanup();
                            return false;
                        }

                        // Example: a slot of 3 with 5 edibles needed keeps 0, and 2 are still
                        // needed. A slot of 4 with 1 needed keeps 3.
                        tempEdibleSlots.Add(slot, Mathf.Max(slot.Quantity - numEdibleNeeded, 0));
                        numEdibleNeeded = Mathf.Max(numEdibleNeeded - slot.Quantity, 0);
                    }
                    else
                    {
                        int remaining = tempIngredientSlots[slot];
                        tempIngredientSlots[slot] = Mathf.Max(remaining - numEdibleNeeded, 0);
                        numEdibleNeeded = Mathf.Max(numEdibleNeeded - remaining, 0);
                    }
                }

                if (numEdibleNeeded > 0)
                {
                    hasAll = false;
                }
            }

            //test success! we can build
            if (hasAll)
            {
                // only write the ingredient results if the crafting was successful
                if (ingredientSlotResults != null)
                {
                    foreach (InventorySlot slot in tempIngredientSlots.Keys)
                    {
                        int quant = tempIngredientSlots[slot];

                        if (quant != slot.Quantity)
                        {
                            ingredientSlotResults.Add(new CraftingSlotResult(slot, quant));
                        }
                    }
                }


                if (edibleSlotResults != null)
                {
                    foreach (InventorySlot slot in tempEdibleSlots.Keys)
                    {
                        int quant = tempEdibleSlots[slot];

                        if (quant != slot.Quantity)
                        {
                            edibleSlotResults.Add(new CraftingSlotResult(slot, quant));
                        }
                    }
                }
            }

            CheckRecipeRequirementsCleanup();
            
            return hasAll;
        }

        /// <summary>
        /// Clears the shared scratch state. The query buffer is nulled so no slot references
        /// survive between calls.
        /// </summary>
        void CheckRecipeRequirementsCleanup()
        {
            tempIngredientSlots.Clear();
            tempEdibleSlots.Clear();

            for (int i = 0; i < tempQuerySlots.Length; i++)
            {
                tempQuerySlots[i] = null;
            }

        }

        //check if all slots in the inventory are in use
        public bool AreAllSlotsInInventoryTaken(Inventory inventory)
        {
            foreach (InventorySlot slot in inventory.Slots)
            {
                if (slot.IsEmpty)
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Drop items in the inventory to make room for more items
        /// </summary>
        public void DropFirstAvailableSlotInInventory(Inventory inventory)
        {
            // Only the first non-empty slot whose item is not a quest item is dropped, and it is
            // dropped entirely. An inventory holding only quest items or empty slots is left
            // untouched.
            foreach (InventorySlot slot in inventory.Slots)
            {
                if (slot.IsEmpty)
                    continue;
                    
                //quest items cannot be dropped
                if (slot.Item.QuestItem)
                    continue;
                
                int quantity = slot.Quantity;
                // Drops one unit per iteration. The count is captured first because the slot
                // clears itself once its quantity reaches zero.
                for (int i = 0; i < quantity; i++)
                {
                    LootManager.Instance.Drop(inventory.transform.position, slot.Item.gameObject, 1, false);
                    RemoveQuantityFromSlotByName(inventory, slot.Item.name, 1);
                }

                if (inventory.gameObject == Player.Instance.gameObject)
                {
                    UIGame.Instance.Event_PlayerInventoryUpdated.Run();
                }

                return;
            }
        }

        void AddToRecipes(InventoryItem item)
        {
            Recipe recipe = item.GetComponent<Recipe>();

            if (recipe != null)
            {
                // Both snapshots are copies, so a change the event makes to the list in place
                // still shows up in the comparison. The recipe UI refreshes only when the list
                // actually changed.
                List<string> recipes = new List<string>(Player.Instance.Character.DiscoveredRecipes);
                Player.Instance.Event_AddRecipe.Run(recipe);
                List<string> newRecipes = new List<string>(Player.Instance.Character.DiscoveredRecipes);

                if (!recipes.SequenceEqual(newRecipes))
                {
                    UICrafting.Event_UpdateRecipes.Run();
                }

            }
        }
        
            
        public void OutputInventory(Inventory inventory)
        {
            Debug.Log(inventory.gameObject.name + "'s inventory:");
            Debug.Log("=============");
            int i = 0;

            foreach (InventorySlot slot in inventory.Slots)
            {

                var itemname = slot.IsEmpty ? "-empty-" : slot.Item.name;
                
                Debug.Log($"Slot {i}: {itemname}");
                
                i++;

            }
        }

    }

    /// <summary>
    /// The slot saves the inventory as serializable data and doesn't reference any game objects. Inventory methods can
    /// run checks on objects in the inventory for interaction like TagType.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class InventorySlot
    {
        [SerializeField, JsonProperty] private int quantity;
        [SerializeField, JsonProperty] private string itemName;

        //external inventory reference
        [NonSerialized]
        public Inventory Inventory;
        
        /// <summary>
        /// Setting Item also sets itemName, which is the only serialized reference to the item. The
        /// item field itself isn't serialized, so a loaded slot has ItemName but reads as empty
        /// until Item is assigned again.
        /// </summary>
        public InventoryItem Item
        {
            get { return item; }
            set
            {
                item = value;
                itemName = item != null ? item.name : null;
            }
        }

        private InventoryItem item;

        /// <summary>
        /// The index field carries no serialization attribute, so it isn't saved with the slot.
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        //discriminator for UI pops
        [NonSerialized]
        public bool UIPop = false;
        
        /// <summary>
        /// Setting 0 clears the slot. A negative value is stored as is.
        /// </summary>
        public int Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                
                if (quantity == 0)
                    Clear();
            }
        }

        public bool IsEmpty
        {
            get
            {
                // A slot with an item but zero quantity, or with a quantity but no item, counts as
                // empty.
                return quantity == 0 || item == null;
            }

            // The assigned value is ignored: any assignment empties a non-empty slot.
            set
            {
                if (IsEmpty == false)
                {
                    item = null;
                    itemName = null;
                    quantity = 0;
                }
            }
        }

        public string ItemName
        {
            get { return itemName; }
        }
        
        /// <summary>
        /// Only a quantity exactly equal to MaxStack counts as full.
        /// </summary>
        public bool IsFull {
            get {
                return Item != null && quantity == Item.MaxStack;
            } 
        }

        private int index;
       


        public InventorySlot()
        {
        }
        
        public InventorySlot (Inventory inventory, int index)
        {
            Inventory = inventory;
            this.index = index;
        }

        /// <summary>
        /// quantity is assigned to the field directly, bypassing the setter, so a quantity of zero
        /// doesn't clear the slot here.
        /// </summary>
        public InventorySlot (Inventory inventory, InventoryItem item, int index, int quantity = 1)
        {
            Inventory = inventory;
            Item = item;
            this.index = index;
            this.quantity = quantity;
        }

        void Clear()
        {
            Item = null;
            quantity = 0;
        }
    }
}
