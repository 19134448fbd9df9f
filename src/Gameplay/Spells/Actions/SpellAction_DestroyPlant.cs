/*
 * Clears a young planted garden node near the player. CanExecute and Execute both scan every
 * collider within Range for a planted GardenNode whose plant is not yet Grown. CanExecute only
 * reports whether one exists. Execute picks the closest one and calls RecoverStarter on it.
 */
using UnityEngine;

namespace Wytchwood
{
    public class DestroyPlantAction : SpellAction
    {
        public float Range = 2f;
        
        public override bool CanExecute()
        {
            if (!base.CanExecute())
                return false;

            var colliders = Physics.OverlapSphere(Player.Instance.transform.position, Range);
            foreach (var col in colliders)
            {
                var node = col.GetComponent<GardenNode>();
                if (node != null && node.IsPlanted && node.Plant.PlantStage != PlantStages.Grown)
                    return true;
            }

            return false;
        }

        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            var colliders = Physics.OverlapSphere(Player.Instance.transform.position, Range);
            // Closest-wins search. With nodes at 1.2 and 0.8 units, the 0.8 node is chosen. The
            // strict comparison keeps the first node found when two distances are equal.
            float distance = float.MaxValue;
            GardenNode closestTarget = null;

            foreach (var col in colliders)
            {
                var node = col.GetComponent<GardenNode>();
                if (node != null && node.IsPlanted && node.Plant.PlantStage != PlantStages.Grown)
                {
                    float nodeDistance = Vector3.Distance(Player.Instance.transform.position, node.transform.position);
                    if (nodeDistance < distance)
                    {
                        distance = nodeDistance; closestTarget = node;
                    }
                }
            }

            // When nothing qualifies, the result is false, but the base effects have already
            // played.
            if (closestTarget != null)
            {
                closestTarget.RecoverStarter();
                return true;
            }

            return false;
        }
    }
}
