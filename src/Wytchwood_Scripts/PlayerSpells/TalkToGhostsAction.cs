/*
 * After the base execute, adds a TalkToGhostsEffect to the effector; a null effector returns
 * false.
 */
using UnityEngine;

namespace Wytchwood
{
    public class TalkToGhostsAction : SpellAction
    {
        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            if (effector == null) return false;
            effector.AddComponent<TalkToGhostsEffect>();
            return true;
        }
    }
}
