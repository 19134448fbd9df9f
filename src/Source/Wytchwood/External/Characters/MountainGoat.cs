/*
 * Mountain goat character with four leg footstep bones, a non-mixing attack animation, and a bleat
 * sound on its Spine event. It can be locked in place as a behaviour state.
 */
using UnityEngine;
using Spine;
using Newtonsoft.Json;

namespace Wytchwood
{
    public class MountainGoat : Character
    {
        public bool isStuck;

        /// <summary>
        /// Whatever value is passed, the goat is made sleeping, stuck and unable to move. Nothing
        /// here clears these flags.
        /// </summary>
        [BehaviorCharacterState()]
        public void StuckInGeyser(bool stuck)
        {
            IsSleeping = true;
            isStuck = true;
            noMovement  = true;
        }

        protected override void SetupAnimations()
        {
            base.SetupAnimations();
            AnimationController.AddNoMixingAnimation("attack");
            AnimationController.SetFootstepBone(0,0,"footstep_frontleg_back");
            AnimationController.SetFootstepBone(1,0,"footstep_frontleg_front");
            AnimationController.SetFootstepBone(2,0,"footstep_rearleg_back");
            AnimationController.SetFootstepBone(3,0,"footstep_rearleg_front");
        }
        protected override void HandleSpineEvent(TrackEntry entry, Spine.Event e)
        {
            if(e.Data.Name == "bleat") {
                WytchAudio.PostEvent("Play_goat_bleat", gameObject);
                // The handled flag is set before the base handler runs, so the base call sees this
                // event as already handled.
                spineEventHandled = true;
            }            
            base.HandleSpineEvent(entry, e);
        }
    }
}
