/*
 * Runs the base spell action and then logs an error on every execute, so casting still succeeds.
 */
using UnityEngine;
using MBEvents;

namespace Wytchwood
{
    public class SFXOnCast: SpellAction
    {
        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);
            Debug.LogError("SFXOnCast deprecated, use SpellAction instead.");
            return true;
        }
    }
}
