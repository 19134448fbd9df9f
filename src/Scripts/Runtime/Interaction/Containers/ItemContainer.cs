/*
 * Gives an object a grid-sized inventory that characters can open or move items in and out of.
 * Start waits until the Engine is ready, adds a sparkle effect, sizes and links the slots, then
 * turns interaction off if the container is empty. Interact refuses while locked. For the player
 * it opens the container UI. For other characters it moves items according to a marker component,
 * PutHarvestedInStorage or TakeItemFromStorage, and destroys that marker after one transfer.
 * Unlock clears the lock and hides a child key area tagged "use_skeletonKey".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Wytchwood.Extensions;

namespace Wytchwood
{
    /// <summary>
    /// Unity adds an Inventory alongside this component, and Awake fetches it into inventory.
    /// </summary>
    [RequireComponent(typeof(Inventory))]
    public class ItemContainer : Interactable
    {
        private Inventory inventory;

        /// <summary>
        /// Number of horizontal slots for UI containers
        /// </summary>
        [Tooltip("Number of horizontal slots for UI containers"), Range(1, 10)]
        public int UINumColumns = 3;
        /// <summary>
        /// Number of vertical slots for UI containers
        /// </summary>
        [Tooltip("Number of vertical slots for UI containers"), Range(1, 10)]
        public int UINumRows = 3;
        /// <summary>
        /// How this container should be arranged, horizontally or vertically.
        /// </summary>
        public GridLayoutGroup.Constraint LayoutOption = GridLayoutGroup.Constraint.FixedColumnCount;

        public int Capacity
        {
            // Slot count is columns times rows, so the default 3 by 3 grid gives 9; Initialize
            // pads or trims the slot list to this number.
            get { return UINumColumns * UINumRows; }
        }

        public Inventory Inventory { get { return inventory; } }

        [HeaderAttribute("Locked Status")]
        public BarkEntry lockedBark;
        public KeyAction key;
        /// <summary>
        /// Serialized so each instance can start locked; Interact refuses while it is true, and
        /// only Unlock clears it.
        /// </summary>
        [SerializeField]
        bool isLocked;

        public bool IsLocked { get { return isLocked; } }

        //container particle effect     
        private ParticleEffectSettings sparklPFX;

        /// <summary>
        /// Set to the first Area found among the children in Start; CheckToDisableArea may
        /// deactivate it.
        /// </summary>
        private Area keyArea;

        private void Awake()
        {
            inventory = GetComponent<Inventory>();
        }

        private IEnumerator Start()
        {
            // Polls every 0.02 s because the steps below rely on the Engine, its item table and
            // the particle manager.
            while (!Engine.Instance.IsReady)
            {
                yield return new WaitForSeconds(0.02f);
            }

            // The sparkle must exist before SetContainerInteraction, which removes it when the
            // container is empty; Initialize must run first so the emptiness check sees the final
            // slots.
            sparklPFX = ParticleEffectManager.Instance.CreateEffect(gameObject, "itemsparkle", null);            
            Initialize();
            SetContainerInteraction();

            keyArea = GetComponentInChildren<Area>();
            if (keyArea)
            {
                CheckToDisableArea();
            }
        }

        /// <summary>
        /// Called from Start and Unlock; while the container is locked it does nothing, so the
        /// skeleton-key area stays usable.
        /// </summary>
        void CheckToDisableArea()
        {
            //check to disable area attached to a locked container
            if (!isLocked)
            {
                if (keyArea != null)
                {
                    if (keyArea.Tags.Contains("use_skeletonKey"))
                    {
                        keyArea.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// For example, 5 slots with a capacity of 9 gain slots indexed 5 to 8, while 12 slots lose
        /// the last three.
        /// </summary>
        public void Initialize()
        {
            //INITIALIZE CONTAINER WITH CORRECT SLOT COUNT
            while (inventory.Slots.Count < Capacity)
            {
                // Using the current count as the index keeps slot indexes contiguous from 0.
                inventory.Slots.Add(new InventorySlot(inventory, inventory.Slots.Count));
            }

            //if container has too many slots
            while (inventory.Slots.Count > Capacity)
            {
                // Trimming from the end discards those slots along with whatever they held.
                inventory.Slots.RemoveAt(inventory.Slots.Count - 1);
            }

            //linking items
            foreach (var slot in inventory.Slots)
            {
                //link InventoryItem
                if (slot.ItemName != null)
                {
                    // Names missing from Engine.Items leave that slot's Item as it was.
                    if(Engine.Items.TryGetValue(slot.ItemName, out InventoryItem item))
                    {
                        slot.Item = Engine.Items[slot.ItemName];
                    }
                }
            }
        }    

        public override bool CanInteract(GameObject otherGameObject)
        {
            // An empty container is never interactable; otherwise the base rules apply and the
            // other object must have a Character.
            if (IsContainerEmpty()) return false;
            return base.CanInteract(otherGameObject) && otherGameObject.TryGetComponent(out Character _);
        }

        public override bool Interact(GameObject otherGameObject, params object[] properties)
        {
            if (isLocked)
            {
                if (lockedBark)
                {
                    Engine.Instance.QuestSpecialEvents.BarkWytch(lockedBark);
                }
                // Returns false after the optional bark, so a locked container neither opens nor
                // transfers.
                return false;
            }

            Character character = otherGameObject.GetComponent<Character>();
            //open the container
            if (character is PlayerCharacter)
            {
                UIManager.Instance.SetFocus(Focus.CONTAINER);
                Engine.Instance.Event_PlayerOpenContainer.Run(this);
            }
            else
            {
                //add/remove items from character/container
                //put harvested items in storage
                PutHarvestedInStorage putInStorage;
                TakeItemFromStorage takeItem;
                // Each harvested name moves one unit from the character to the container, so a
                // repeated name moves one unit per entry. The list is then cleared and the marker
                // destroyed, so the next interaction does not repeat the transfer.
                if ((putInStorage = character.GetComponent<PutHarvestedInStorage>()) != null)
                {
                    TrackHarvestedItems items = character.GetComponent<TrackHarvestedItems>();
                    foreach (string itemName in items.Harvested)
                    {
                        //remove from character
                        InventoryManager.Instance.RemoveQuantityFromSlotByName(character.Inventory, itemName, 1, false);
                        //store in container
                        InventoryManager.Instance.AddItem(Inventory, itemName, 1);
                    }
                    items.Harvested.Clear();
                    Destroy(putInStorage);
                }
                else if ((takeItem = character.GetComponent<TakeItemFromStorage>()) != null)
                {
                    //remove from container
                    InventoryManager.Instance.RemoveQuantityFromSlotByName(Inventory, takeItem.ItemName, takeItem.Quantity, false);
                    //store in character
                    InventoryManager.Instance.AddItem(character.Inventory, takeItem.ItemName, takeItem.Quantity);
                    Destroy(takeItem);
                }
            }
            // Returns true even when a non-player character carries neither marker and nothing
            // moves.
            return true;
        }

        public void Unlock()
        {
            isLocked = false;
            CheckToDisableArea();
        }

        /// <summary>
        /// Only ever disables interaction; nothing here turns it back on if items are added later.
        /// </summary>
        public void SetContainerInteraction()
        {
            if (IsContainerEmpty())
            {
                DisableInteraction = true;
                var entity = GetComponent<Entity>();
                entity.BlockInteraction = true;
                entity.NoInspecting = true;

                //turn off item sparkle particles
                ParticleEffectManager.Instance.RemoveParticleEffect(sparklPFX);
            }
        }

        public bool IsContainerEmpty()
        {
            return !InventoryManager.Instance.HasAnyItem(inventory);
        }
    }
}
