/*
 * Waters the single closest planted garden node within warerRange of the player that has not been
 * watered today, then plays the interact sound. Nodes are looked up on the colliders' own game
 * objects, across all layers; with nodes at 0.8 and 1.5 units, the one at 0.8 is watered. Execute
 * returns true whether or not a node was watered.
 */
using UnityEngine;

namespace Wytchwood
{
    public class WaterPlantsAction : SpellAction
    {
        public float warerRange = 2f;
        public string waterType;

        public override bool Execute(GameObject effector = null)
        {
            Collider[] plantsInRange = Physics.OverlapSphere(Player.Instance.transform.position, warerRange);

            float comparisonDistance = Mathf.Infinity;
            GardenNode closestPlant = null;

            foreach (Collider c in plantsInRange)
            {
                GardenNode node = c.GetComponent<GardenNode>();
                if (node != null && !node.HasBeenWateredToday() && node.IsPlanted)
                {
                    float distance = Vector3.Distance(Player.Instance.transform.position, node.transform.position);
                    if (distance < comparisonDistance)
                    {
                        comparisonDistance = distance;
                        closestPlant = node;
                    }
                }
            }

            if(closestPlant != null)
            {
                closestPlant.WaterNode(waterType);
                WytchAudio.PostEvent("Play_sfx_player_interact", gameObject);
                return true;
            }

            return true;
        }
    }
}
