/*
 * Activates generators when this spell runs. It calls the base spell logic, then gathers every
 * collider within 2 units of the player and calls ActivateGenerator on each one that has a
 * GeneratorActivator. It reports success in every case.
 */
using UnityEngine;

namespace Wytchwood
{
    public class FairyActivatorAction : SpellAction
    {

        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            int layerMask = LayerMask.GetMask("Area");
            // The sphere is centred on the player's position, not on the effector, and no layer
            // mask is passed, so colliders on every layer are returned.
            Collider[] collidersInRange = Physics.OverlapSphere(Player.Instance.transform.position, 2f);

            foreach (Collider collider in collidersInRange)
            {
                if (collider.GetComponent<GeneratorActivator>())
                {
                    collider.GetComponent<GeneratorActivator>().ActivateGenerator();
                }
            }

            return true;
        }
    }
}
