/*
 * Stationary gargoyle whose root animation is only idle, or idle_stone when stoneIdle is set,
 * whatever its movement or sleep state. While awake it starts a scarf_track secondary animation,
 * which plays at the walk curve's full-speed value.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Gargoyle : Character
    {
        public bool stoneIdle;

        protected override void UpdateSecondaryAnimation()
        {
            base.UpdateSecondaryAnimation();

            if (!IsSleeping)
            {
                if (AnimationController.CurrentSecondary != "scarf_track")
                    AnimationController.SetSecondary("scarf_track");
            }

            if (AnimationController.CurrentSecondary == "scarf_track")
            {
                // Progress is fixed at 1, so the scarf plays at WalkSpeedCurve(1) times
                // WalkAnimationSpeed regardless of movement. This also applies while asleep if the
                // scarf track is still current.
                float progress = 1f;
                var track = AnimationController.GetTrack(AnimationType.Secondary);
                float speed = CharacterProperties.WalkSpeedCurve.Evaluate(progress);
                track.TimeScale = speed * CharacterProperties.WalkAnimationSpeed;
            }
        }

        protected override void UpdateRootAnimation()
        {
            if (AnimationController == null)
                return;
            if (CustomAnimations)
                return;

            string currentRoot = AnimationController.CurrentRoot;
            if(stoneIdle)
            {
                if (currentRoot != "idle_stone")
                    AnimationController.SetRoot("idle_stone", false);
            }
            else
            {
                if (currentRoot != "idle")
                    AnimationController.SetRoot("idle", false);
            }
        }
    }
}
