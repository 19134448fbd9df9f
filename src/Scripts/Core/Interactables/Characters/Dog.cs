/*
 * Dog character with no-mixing attack and flinch animations, four leg footstep bones and one body
 * orientation bone. A warn request is played as the bark animation, and the bark Spine event plays
 * the bark sound.
 */
using UnityEngine;
using Spine;

namespace Wytchwood
{
    public class Dog : Character
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.AddNoMixingAnimation("attack");
            AnimationController.AddNoMixingAnimation("flinch");

            AnimationController.SetFootstepBone(0, 0, "footstep_frontleg_back");
            AnimationController.SetFootstepBone(1, 0, "footstep_frontleg_front");
            AnimationController.SetFootstepBone(2, 0, "footstep_rearleg_back");
            AnimationController.SetFootstepBone(3, 0, "footstep_rearleg_front");
        }

        protected override void SetOrientationBones()
        {
            AnimationController.AddOrientationBone("body");
        }

        public override bool SetAction(string animationName, params object[] properties)
        {
            // Remaps the generic "warn" action to the dog's own "bark" animation.
            if (animationName == "warn")
                animationName = "bark";

            return AnimationController.SetAction(animationName, properties);
        }

        protected override void HandleSpineEvent(TrackEntry entry, Event e)
        {
            if (e.Data.Name == "bark")
            {
                WytchAudio.PostEvent("Play_Dog_bark", gameObject);
                // Marks the event as handled, and the base handler still receives it afterwards.
                spineEventHandled = true;
            }

            base.HandleSpineEvent(entry, e);
        }
    }
}
