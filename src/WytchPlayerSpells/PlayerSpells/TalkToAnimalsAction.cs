/*
 * After the base execute, adds a TalkToAnimalsEffect to the effector; a null effector returns
 * false.
 */
using UnityEngine;

namespace Wytchwood
{
    public class TalkToAnimalsAction : SpellAction
    {
        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            if (effector == null) return false;
            effector.AddComponent<TalkToAnimalsEffect>();
            return true;
        }
    }
}
