/*
 * While the player stays inside the trigger carrying the firefly lantern, lights it if it is off
 * and sets FreezeLight. Leaving clears the flag. LightItem.CheckCondition rejects use while the
 * flag is set, so the lantern cannot be put out inside the volume.
 */
using UnityEngine;

namespace Wytchwood
{
    public class LampTriggerVolume : MonoBehaviour
    {
        private void OnTriggerStay(Collider other)
        {
            var player = Player.Instance;
            if(other.gameObject == player.gameObject)
            {
                if (InventoryManager.Instance.HasItem(player.Character.Inventory, Engine.Instance.SpecialItems.FireflyLantern.name))
                {
                    // Takes the first matching slot; its Item's LightItem is what gets toggled on.
                    var slot = InventoryManager.Instance.GetFirstSlotByName(player.Character.Inventory, Engine.Instance.SpecialItems.FireflyLantern.name);
                    if (!player.lightController.LightActive)
                    {
                        player.lightController.ToggleLight(slot.Item.GetComponent<LightItem>());
                    }

                    player.FreezeLight = true;
                }
                
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var player = Player.Instance;
            if (other.gameObject == player.gameObject)
            {
                player.FreezeLight = false;
            }
        }
    }
}
