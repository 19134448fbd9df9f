/*
 * Runs the base effects, then attaches a MuskEffect to the effector; with no effector it returns
 * false.
 */
using UnityEngine;

namespace Wytchwood
{
    public class MuskAction : SpellAction
    {
        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            if (effector == null) return false;

            effector.AddComponent<MuskEffect>();

            return true;
        }
    }
}
