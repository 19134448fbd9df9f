/*
 * Applies the base spell action to the player's current target, if that target has a Character.
 * CanExecute caches the target, so it must run first. Execute then passes the target's game object
 * to the base, ignoring its own effector argument, and returns false when no target was cached.
 */
using UnityEngine;

namespace Wytchwood
{
    public class SpellEffectOnTargetedEntityAction : SpellAction
    {
        private Character targetCharacter;

        public override bool CanExecute()
        {
            if (!base.CanExecute()) return false;

            targetCharacter = null;
            if (Player.Instance.TargetEntity)
            {
                targetCharacter = Player.Instance.TargetEntity.GetComponent<Character>();
                if (targetCharacter)
                {
                    return true;
                }
            }

            return false;
        }

        public override bool Execute(GameObject effector = null)
        {
            if (targetCharacter)
            {
                base.Execute(targetCharacter.gameObject);
                return true;
            }

            return false;
        }
    }
}
