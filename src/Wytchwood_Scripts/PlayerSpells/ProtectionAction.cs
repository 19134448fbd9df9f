/*
 * After the base execute, adds a ProtectionEffect to the effector; a null effector returns false.
 */
using UnityEngine;

namespace Wytchwood
{
    public class ProtectionAction : SpellAction
    {
        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            if (effector == null) return false;
            effector.AddComponent<ProtectionEffect>();
            return true;
        }
    }
}
