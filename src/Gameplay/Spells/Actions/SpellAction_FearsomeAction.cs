/*
 * Runs the base effects, then attaches a FearsomeEffect to the effector; with no effector it
 * returns false.
 */
using UnityEngine;

namespace Wytchwood
{
    public class FearsomeAction : SpellAction
    {
        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            if (effector == null) return false;

            effector.AddComponent<FearsomeEffect>();

            return true;
        }
    }
}
