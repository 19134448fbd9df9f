/*
 * Makes a world object collectable. Awake tidies the object's name, which later serves as the
 * inventory key, and may give the object a random mesh and material variant. Interact takes one of
 * three paths. A loot table can drop loot and destroy the pickup. An alternate pickup can spawn a
 * different item and interact with that instead. Otherwise it picks a target inventory, checks
 * capacity, fires the picked-up event, adds the item either directly or through the player's
 * pickup callback, and then plays the effects and destroys or keeps the object.
 */
using System.Collections.Generic;
using UnityEngine;
using Wytchwood.Extensions;

namespace Wytchwood
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Entity))]
    public class InventoryItem : Interactable
    {
        public int MaxStack = int.MaxValue;

        public List<VariantAsset> VariantAssets = new List<VariantAsset>();

        public Sprite Sprite;

        public GameObject PickupParticle;

        public bool IsIngredient = false;

        public bool QuestItem = false;

        public Entity Entity
        {
            get
            {
                // RequireComponent keeps an Entity on the object, and this lookup runs again on
                // each access.
                return GetComponent<Entity>();
            }
        }

        public string OnPickupAKEventName = "Play_Pickup";

        void Awake()
        {
            // Interact uses the GameObject name as the item name in the inventory, so the name is
            // cleaned before any pickup happens.
            transform.name = transform.name.StripParentheses();

            if (VariantAssets.Count > 0)
            {
                MeshFilter meshObject = GetComponentInChildren<MeshFilter>();
                MeshRenderer materialObject = GetComponentInChildren<MeshRenderer>();

                if (meshObject != null && materialObject != null)
                {
                    // Each instance chooses one variant in Awake. If that variant lacks a mesh or
                    // a material, the prefab's own mesh and material stay.
                    VariantAsset asset = VariantAssets.GetRandomElement();

                    if (asset.Mesh != null && asset.Material != null)
                    {
                        // Instantiating the mesh gives this instance its own copy, so the shared
                        // asset itself is not assigned to the filter.
                        meshObject.sharedMesh = Instantiate(asset.Mesh); 
                        materialObject.material = asset.Material;
                    }
                }
            }
        }

        // Plays the pickup sound.
        public void PlayPickUpSound(GameObject interactor)
        {
            // If the field is cleared, the default pickup event is posted instead.
            if(string.IsNullOrEmpty(OnPickupAKEventName))
            {
                WytchAudio.PostEvent("Play_Pickup", interactor);
            } else
            {
                WytchAudio.PostEvent(this.OnPickupAKEventName, interactor);
            }
           
        }

        public void PickUp(GameObject interactor)
        {
            // The effect is requested by the particle prefab's name, not by the prefab reference.
            if (PickupParticle != null) ParticleEffectManager.Instance.CreateEffect(gameObject, PickupParticle.name);
            PlayPickUpSound(interactor);
        }

        /// <summary>
        /// Adds this item to the interacting character's inventory.
        /// For the player, ingredients go into the hidden inventory and tools into the main or tool inventory; other characters use their regular inventory.
        /// </summary>
        public override bool Interact
        (
            GameObject otherGameObject,
            params object[] properties
        )
        {
            GameObject pickup = gameObject;
            Loot loot = GetComponent<Loot>();
            AlternatePickup alternatePickup = GetComponent<AlternatePickup>();
            Plant plant = GetComponent<Plant>();
            Character character = otherGameObject.GetComponent<Character>();
            bool isPlayer = character is PlayerCharacter;
            // The value -1 means no preferred slot. Only the player's selected item bar slot is
            // passed on.
            int preferredSlotIndex = isPlayer ? UIManager.Instance.GameLayer.ItemBar.SelectedSlotIndex : -1;
            // The name is captured before the object can be destroyed later in this method.
            string itemName = name;

            // Special case if the loot should be generated on interact (e.g. bin item pickups)
            if (loot != null && (loot.LootTable != null) && !loot.DisableInteractionLooting)
            {
                // Loot-table pickups never go into an inventory and skip the capacity check, so
                // this path returns true even when the inventory is full.
                Engine.Instance.Event_ItemPickedUp.Run(this);
                PickUp(character.gameObject);
                LootManager.Instance.Drop(pickup.transform.position, loot);
                Destroy(pickup);
                return true;
            }

            if (alternatePickup != null && (alternatePickup.ItemToPickup != null))
            {
                Engine.Instance.Event_ItemPickedUp.Run(this);
                GameObject newPickup = Instantiate(alternatePickup.ItemToPickup);
                InventoryItem newItem = newPickup.GetComponent<InventoryItem>();
                newPickup.transform.position = transform.position;

                if (newItem)
                {
                    // The spawned item handles its own add. No properties are passed on, so for
                    // the player its debug flag defaults to true. If the spawned object has no
                    // InventoryItem, control falls through to the normal path below.
                    return newItem.Interact(otherGameObject);
                }
            }

            // For example, an AmountToPickup of 3 adds three of this item, while a plain item adds
            // one.
            int amountToAdd = alternatePickup != null ? alternatePickup.AmountToPickup : 1;
            Inventory inventory = null;
            PlayerCharacter playerCharacter = character.GetComponent<PlayerCharacter>();

            // if return here, the inventory is the player ingredient inventory
            if (character is PlayerCharacter && IsIngredient)
            {
                inventory = playerCharacter.HiddenPlayerInventory;
            }
            // if return here, the inventory is the player tool inventory
            else if (character is PlayerCharacter && !IsIngredient)
            {
                // tools go into the tool inventory when the main inventory can't take them
                // or the tool inventory already holds this item
                if (!InventoryManager.Instance.CanAddItem(character.Inventory, this.name, amountToAdd, preferredSlotIndex, false) || InventoryManager.Instance.HasItem(playerCharacter.PlayerToolInventory, this.name))
                    inventory = playerCharacter.PlayerToolInventory;
                else
                    inventory = character.Inventory;
            }
            // if we get here, the character is not a player, so just put it in the regular inventory.
            else
            {
                inventory = character.Inventory;
            }

            // Capacity is checked against whichever inventory was chosen above. For the player, a
            // full inventory also shows a console message.
            if (!InventoryManager.Instance.CanAddItem(inventory, this.name, amountToAdd, preferredSlotIndex, false))
            {
                if (isPlayer) UIGame.AddConsoleMessage("Inventory full!", string.Empty);
                return false;
            }

            Engine.Instance.Event_ItemPickedUp.Run(this);

            InventorySlot insertedSlot = null;

            if (inventory != null && inventory.Slots != null && inventory.Slots.Count > 0)
            {
                // The selected item bar slot is kept only if it is empty or holds this same item
                // and is not full. Otherwise the first unfilled slot with this name is used, and
                // failing that, the first empty slot. This slot is only passed to OnItemPickedUp.
                insertedSlot = ItemBar.Instance.SelectedInventorySlot;

                if (insertedSlot == null || insertedSlot.IsFull || (!insertedSlot.IsEmpty && insertedSlot.ItemName != itemName))
                {
                    insertedSlot = InventoryManager.Instance.GetFirstUnfilledSlotByName(0, inventory, itemName, false);
                }

                if (insertedSlot == null)
                {
                    insertedSlot = InventoryManager.Instance.GetFirstEmptySlot(inventory);
                }
            }

            bool debug = false;

            // When the player passes no properties, debug is true and the add is left to the
            // callback given to OnItemPickedUp. A false first property makes the add below run.
            if (isPlayer)
            {
                if (properties != null && properties.Length > 0)
                {
                    debug = (bool)properties[0];
                }
                else
                {
                    debug = true;
                }

                PlayerCharacter.Instance.OnItemPickedUp(this, debug, () =>
                {
                    InventoryManager.Instance.AddItem(inventory, itemName, amountToAdd, preferredSlotIndex);
                }, insertedSlot);
            }

            // Non-players always reach this direct add.
            if (!debug)
            {
                InventoryManager.Instance.AddItem(inventory, itemName, amountToAdd, preferredSlotIndex);
            }

            // The alternate pickup path clears this flag so the object survives unless
            // DestroyOnPickup is set.
            int shouldDestroy = 1;

            if (plant != null)
            {
                PickUp(character.gameObject);
                // Only a fully grown plant is picked, but the plant object is still destroyed
                // below.
                if (plant.PlantStage == PlantStages.Grown) plant.Pick();
            }
            else if (alternatePickup != null)
            {
                PickUp(character.gameObject);
                shouldDestroy = 0;
                if (alternatePickup.DestroyOnPickup) Destroy(pickup);
            }
            else PickUp(character.gameObject);

            if (shouldDestroy != 0) Destroy(gameObject);

            return true;
        }

        public override bool CanInteract(GameObject otherGameObject)
        {
            // Interact reads a Character from the interactor, so one must be present. Objects
            // carrying BlockItemPickup are excluded.
            return base.CanInteract(otherGameObject) && 
                otherGameObject.TryGetComponent<Character>(out Character _) &&
                // Can't interact with items that have been placed in the world
                !TryGetComponent<BlockItemPickup>(out BlockItemPickup _);
        }
    }
}
