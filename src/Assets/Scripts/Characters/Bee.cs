/*
 * A flying character that reacts to a Spine "attack" event by calling Attack, switches to the
 * "sleep" root animation while sleeping, and stops its current action when it is incapacitated.
 */
using Spine;
using UnityEngine;

namespace Wytchwood
{
    public class Bee : FlyingCharacter, IIncapacitatable
    {
        public bool IsIncapacitated { get; set; }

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

            if (AnimationController == null)
                return;

            var currentRoot = AnimationController.CurrentRoot;

            // Comparing with the current root stops SetRoot and ClearTrack from running again on
            // every update once the sleep root is already set.
            if (IsSleeping && currentRoot != "sleep")
            {
                AnimationController.SetRoot("sleep", false);
                AnimationController.SkeletonAnimation.state.ClearTrack(1);
            }
        }

        protected override void HandleSpineEvent(TrackEntry entry, Spine.Event e)
        {
            if (e.Data.Name == "attack")
            {
                Attack();
                // The flag is set before the base handler runs, so it is already true when
                // base.HandleSpineEvent is called.
                spineEventHandled = true;
            }

            base.HandleSpineEvent(entry, e);
        }

        public void SetIncapacitated(bool isIncapacitated)
        {
            IsIncapacitated = isIncapacitated;

            // Only a true value stops the action; clearing the state leaves the animation as it
            // is.
            if (IsIncapacitated)
                AnimationController.StopAction();
        }

        public void OnIncapacitated()
        {
        }
    }
}
