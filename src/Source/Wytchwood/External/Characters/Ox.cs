/*
 * Ox character with two footstep bones that performs its attack when the Spine "attack" event
 * fires.
 */
using UnityEngine;
using Spine;
using Newtonsoft.Json;

namespace Wytchwood
{
    public class Ox : Character
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();
            AnimationController.SetFootstepBone(0,0,"footstep_left");
			AnimationController.SetFootstepBone(1,0,"footstep_right");
        }

        protected override void HandleSpineEvent(TrackEntry entry, Spine.Event e)
        {
            // The attack happens on the animation event rather than when the animation starts, so
            // damage lines up with the frame.
            if(e.Data.Name == "attack") {
                Attack();
                spineEventHandled = true;
            }
            base.HandleSpineEvent(entry, e);
        }
    }
}
