/*
 * Farmer villager with no-mixing attack, flinch and defeated animations, left and right footstep
 * bones and four orientation bones. Its attack is triggered by the animation's deal_damage event.
 */
using Spine;
using UnityEngine;

namespace Wytchwood
{
    public class Farmer : Villager
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.AddNoMixingAnimation("attack");
            AnimationController.AddNoMixingAnimation("flinch");
            AnimationController.AddNoMixingAnimation("defeated");

            AnimationController.SetFootstepBone(0, 0, "footstep_left");
            AnimationController.SetFootstepBone(1, 0, "footstep_right");
        }

        protected override void SetKnownAreas()
        {
            base.SetKnownAreas();

            // After the base areas are filled in, adds every active Area found in the scene to
            // KnownAreas.
            foreach(var area in FindObjectsOfType<Area>())
            {
                KnownAreas.Add(area);
            }
        }

        protected override void SetOrientationBones()
        {
            AnimationController.AddOrientationBone("front");
            AnimationController.AddOrientationBone("back");
            AnimationController.AddOrientationBone("back");
            AnimationController.AddOrientationBone("front");
        }

        protected override void HandleSpineEvent(TrackEntry entry, Event e)
        {
            // The hit is dealt when the attack animation emits deal_damage, so its timing follows
            // the animation, and the eat sound plays at the same moment.
            if (e.Data.Name == "deal_damage")
            {
                Attack();
                WytchAudio.PostEvent("Play_Farmer_Eat", gameObject);
                spineEventHandled = true;
            }

            base.HandleSpineEvent(entry, e);
        }
    }
}
