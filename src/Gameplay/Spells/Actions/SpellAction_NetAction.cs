/*
 * Starts fishing with a net in water just in front of the player. It inherits the loot settings
 * but replaces both checks. CanExecute lets the first water body found nearby decide, and it falls
 * back to the loot check when no water is found. Execute starts that water body's fishing at
 * netSpeed, does not call either base Execute, and performs no looting.
 */
using UnityEngine;

namespace Wytchwood
{
    public class NetAction : LootAction
    {
        [Tooltip("Radius of the area to check for fish")]
        public float Radius = 1f;
        public float netSpeed;

        public override bool CanExecute()
        {
            var fishLayerMask = (LayerMask)LayerMask.GetMask("UnderwaterMiddle", "UnderwaterBottom");

            var playerPos = Player.Instance.transform.position;
            var facingDir = PlayerCharacter.Instance.CurrentFacingDir;
            // The sphere is centred 0.2 units ahead of the player along the facing direction.
            var hits = Physics.OverlapSphere(playerPos + (facingDir.normalized * 0.2f), Radius, fishLayerMask);

            foreach(var hit in hits)
            {
                // The first hit under a WaterBody decides: a body where the player is already
                // fishing refuses, and any other allows the cast.
                if (hit.GetComponentInParent<WaterBody>())
                {
                    if (hit.GetComponentInParent<WaterBody>().playerFishing)
                        return false;

                    return true;
                }
            }

            return base.CanExecute();
        }

        public override bool Execute(GameObject effector = null)
        {
            var fishLayerMask = (LayerMask)LayerMask.GetMask("UnderwaterMiddle", "UnderwaterBottom");
            
            // A one-unit sweep forward. When no water body is hit, nothing starts, but the result
            // is still true.
            var hits = Physics.SphereCastAll(Player.Instance.transform.position, Radius, PlayerCharacter.Instance.CurrentFacingDir, 1f, fishLayerMask);
            WaterBody waterBody;
            foreach (var hit in hits)
            {
                if (hit.collider.GetComponentInParent<WaterBody>())
                {
                    waterBody = hit.collider.GetComponentInParent<WaterBody>();
                    
                    if (waterBody.playerFishing) return false;

                    waterBody.StartFishing(netSpeed);
                    break;
                }
            }

            return true;
        }
    }
}
