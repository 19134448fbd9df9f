/*
 * Drake character whose root animation is chosen each frame from a pending death, then sleep, then
 * navigation speed, with idle and walk as the waking states. Every action first stops the one
 * already running. While walking, the walk track's playback speed follows the agent's speed along
 * WalkSpeedCurve.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Drake : Character
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.AddNoMixingAnimation("attack");
            AnimationController.AddNoMixingAnimation("flinch");

            AnimationController.SetFootstepBone(0, 0, "footstep_left");
            AnimationController.SetFootstepBone(1, 0, "footstep_right");
        }

        protected override void SetOrientationBones()
        {
            AnimationController.AddOrientationBone("body");
        }

        public override bool SetAction(string animationName, params object[] properties)
        {
            AnimationController.StopAction();
            return AnimationController.SetAction(animationName, properties);
        }

        protected override void UpdateRootAnimation()
        {
            if (AnimationController == null)
                return;
            if (CustomAnimations)
                return;

            string currentRoot = AnimationController.CurrentRoot;
            // The velocity is scaled by movementMultiplier only for choosing the state; the walk
            // time scale below uses the raw agent velocity.
            float velocity = (NavMeshAgent != null) ? NavMeshAgent.velocity.magnitude * movementMultiplier : 0f;

            // A pending death takes priority over sleep and movement.
            if (setToDie)
            {
                if (currentRoot != "death")
                {
                    AnimationController.SetRoot("death", false);
                    // If the controller switched to the death root, movement stops and the death
                    // animation plays; if it did not switch, Die is called at once.
                    if(AnimationController.CurrentRoot == "death")
                        StopMovement();
                    else
                        Die();
                }
            }
            else if (IsSleeping)
            {
                if (currentRoot != "sleep")
                {
                    SetAction("gotosleep");
                    AnimationController.SetRoot("sleep", false);
                }
            }
            else if (velocity <= 0.001f)
            {
                if (currentRoot != "idle")
                    AnimationController.SetRoot("idle", false);
            }
            else if (velocity > 0f && !NoMoveAnimations)
            {
                if (currentRoot != "walk")
                    AnimationController.SetRoot("walk", false);
            }

            if (AnimationController.CurrentRoot == "walk")
            {
                // For example, speed 2 with agent speed 4 gives a progress of 0.5, which is fed to
                // WalkSpeedCurve and scaled by WalkAnimationSpeed.
                float progress = Mathf.Clamp01(NavMeshAgent.velocity.magnitude / NavMeshAgent.speed);
                var track = AnimationController.GetTrack(AnimationType.Root);
                float speed = CharacterProperties.WalkSpeedCurve.Evaluate(progress);
                track.TimeScale = speed * CharacterProperties.WalkAnimationSpeed;
            }
        }
    }
}
