/*
 * Inventory item that plants its Plant on a garden node. CheckCondition allows use when any
 * unplanted GardenNode collider lies within PlantRange of the player. Use picks the closest such
 * node and spawns the plant there by name. It then removes one unit from the player's matching
 * inventory slot and plays the interact sound.
 */
using UnityEngine;

namespace Wytchwood
{
    public class GardenPlantable : Useable
    {
        public float PlantRange = 2f;
        public GameObject Plant;

        void Start()
        {
            restrictedUse = true;
            // The default label applies only when none was set on the object.
            if (string.IsNullOrEmpty(useDisplayText))
            {
                useDisplayText = "Plant";
            }
        }

        public override bool CheckCondition()
        {
            // The search is centred on the player, not on the item.
            var gardenNodeList = Physics.OverlapSphere(Player.Instance.transform.position, PlantRange);
            foreach(var garden in gardenNodeList)
            {
                GardenNode node;
                node = garden.GetComponent<GardenNode>();
                if (node != null)
                {
                    if (!node.IsPlanted)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void Use()
        {
            var gardenNodeList = Physics.OverlapSphere(Player.Instance.transform.position, this.PlantRange);
            // Starts at float.MaxValue so the first unplanted node found always becomes the
            // closest; on a tie, the node found first is kept.
            float dist = float.MaxValue;
            GardenNode closestGardenNode = null;
            foreach(Collider garden in gardenNodeList)
            {
                GardenNode node;
                node = garden.GetComponent<GardenNode>();
                if (node != null)
                {
                    if (!node.IsPlanted)
                    {
                        float distToNode = Vector3.Distance(Player.Instance.transform.position, node.transform.position);
                        if (distToNode < dist)
                        {
                            dist = distToNode;
                            closestGardenNode = node;
                        }
                    }
                }
            }

            // When no unplanted node is in range, nothing is planted or removed.
            if(closestGardenNode != null)
            {
                closestGardenNode.SpawnPlantFromName(Plant.name, this.name, true);
                InventoryItem invItem = GetComponent<InventoryItem>();
                InventorySlot slot = InventoryManager.Instance.GetSlot(Player.Instance.Character.Inventory, invItem);
                InventoryManager.Instance.RemoveQuantityFromSlot(slot, 1);
                Wytchwood.WytchAudio.PostEvent("Play_sfx_player_interact", this.gameObject);
            }
        }
    }
}
