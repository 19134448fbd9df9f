/*
 * Adds RemoteControlledCharacter to this action's own game object, not to the effector; the
 * effector is only checked for null.
 */
using UnityEngine;

namespace Wytchwood
{
    public class PuppetAction : SpellAction
    {
        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            if (effector == null) return false;
            gameObject.AddComponent<RemoteControlledCharacter>();
            return true;
        }
    }
}
