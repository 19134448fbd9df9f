/*
 * Invisible pixie that adds a non-mixing attack, "body" orientation and its own sleep and wing
 * animations. The sleep root is set after the base choice, so it wins whenever the pixie is
 * sleeping. While awake, a "wing_track" secondary animation is kept playing, with its speed scaled
 * by how fast the agent moves.
 */
using Spine;
using UnityEngine;
using DG.Tweening;

namespace Wytchwood
{
    public class Pixie : InvisibleCharacter
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();
            AnimationController.AddNoMixingAnimation("attack");
        }

        protected override void SetOrientationBones()
        {
            AnimationController.AddOrientationBone("body");
        }

        protected override void UpdateRootAnimation()
        {
            base.UpdateRootAnimation();
            if(AnimationController == null)
            {
                return;
            }
            string currentRoot = AnimationController.CurrentRoot;
            if (IsSleeping && currentRoot != "sleep"){
                AnimationController.SetRoot("sleep");
                // Clearing track 1 stops any layered animation on that track from playing over the
                // sleep pose.
                AnimationController.SkeletonAnimation.state.ClearTrack(1);
            }
        }
        protected override void UpdateSecondaryAnimation()
        {
            base.UpdateSecondaryAnimation();
            if(!IsSleeping){
                // The first awake update only starts wing_track. Speed scaling begins on the next
                // update, once it is current. For example, a pixie moving at half its agent speed
                // evaluates WalkSpeedCurve at 0.5.
                if (AnimationController.CurrentSecondary == "wing_track")
                {
                    float normSpeed = Mathf.Clamp01(NavMeshAgent.velocity.magnitude / NavMeshAgent.speed);
                    var track = AnimationController.GetTrack(AnimationType.Secondary);
                    float speedMod = CharacterProperties.WalkSpeedCurve.Evaluate(normSpeed);
                    track.TimeScale = speedMod * CharacterProperties.WalkAnimationSpeed;
                }
                else
                {
                    AnimationController.SetSecondary("wing_track");
                }
            }
        }
        protected override void HandleSpineEvent(TrackEntry entry, Spine.Event e)
        {
            // The handled flag is set before the base handler runs, so the base call sees the
            // attack event as already handled.
            if(e.Data.Name == "attack") {
                Attack();
                spineEventHandled = true;
            }            
            base.HandleSpineEvent(entry, e);
        }
    }
}
