/*
 * Goat character that switches its Spine skeleton to the "goat" skin once the shears objective is
 * complete, and plays a bleat sound on the matching animation event. Start waits for the base
 * setup first, so the animation controller exists before any skin change. Then it either applies
 * the skin at once or waits for the objective's completion event.
 */
using UnityEngine;
using System.Collections;
using Spine;
using System.Collections.Generic;

namespace Wytchwood
{
    public class Goat : Character
    {
        public WytchQuestObjective UsedShears;
        protected override IEnumerator Start()
        {
            yield return base.Start();
            // An objective already completed from a loaded game never raises its event again, so
            // the skin is applied directly here instead.
            if(UsedShears.GameSet_Completed){
                SetSkinShearedGoat();
            }
            else{
                UsedShears.Event_OnComplete.AddListener(SetSkinShearedGoat);
            }
            
        }
        public void SetSkinShearedGoat() {
            AnimationController.SkeletonAnimation.skeleton.SetSkin("goat");
        }

        protected override void SetupAnimations()
        {
            base.SetupAnimations();
            AnimationController.SetFootstepBone(0,0,"footstep_frontleg_back");
            AnimationController.SetFootstepBone(1,0,"footstep_frontleg_front");
            AnimationController.SetFootstepBone(2,0,"footstep_rearleg_back");
            AnimationController.SetFootstepBone(3,0,"footstep_rearleg_front");
        }

        protected override void HandleSpineEvent(TrackEntry entry, Spine.Event e)
        {
            base.HandleSpineEvent(entry, e);
            // The base handler runs first, so the bleat sound is extra to whatever the base does
            // with this event.
            if(e.Data.Name == "bleat") {
                WytchAudio.PostEvent("Play_goat_bleat", gameObject);

            }
        }
    }
}
