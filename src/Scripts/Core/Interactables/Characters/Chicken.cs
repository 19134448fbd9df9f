/*
 * Chicken character that picks its root animation each frame from sleep, recovery and navigation
 * speed, using "eat" as its standing pose. While walking, the walk track's playback speed follows
 * how close the agent is to its full speed. Footsteps come from separate left and right bones.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Chicken : Character
    {
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.SetFootstepBone(0, 0, "footstep_left");
            AnimationController.SetFootstepBone(1, 0, "footstep_right");
        }

        protected override void UpdateRootAnimation()
        {
            if (AnimationController == null)
                return;

            if (CustomAnimations)
                return;

            string currentRoot = AnimationController.CurrentRoot;
            float velocity = (NavMeshAgent != null) ? NavMeshAgent.velocity.magnitude : 0f;

            if (IsSleeping)
            {
                if (currentRoot != "sleep")
                {
                    SetAction("fall asleep");
                    AnimationController.SetRoot("sleep", false);
                }
            }
            else if (!IsSleeping && currentRoot == "sleep")
            {
                // The root leaves "sleep" only if the wake-up action actually starts; otherwise
                // the chicken stays asleep and tries again next frame.
                if (SetAction("wake up"))
                    AnimationController.SetRoot(velocity > 0.001f ? "walk" : "eat", false);
            }
            else if (IsRecovering)
            {
                if (currentRoot != "recover")
                    AnimationController.SetRoot("recover", false);
            }
            else if (velocity <= 0.001f)
            {
                if (currentRoot != "eat")
                    AnimationController.SetRoot("eat", false);
            }
            else if(velocity > 0f && !NoMoveAnimations)
            {
                if(IsRunning)
                {
                    if (currentRoot != "run")
                        AnimationController.SetRoot("run", false);
                }
                else
                {
                    if (currentRoot != "walk")
                        AnimationController.SetRoot("walk", false);
                }
            }

            if(AnimationController.CurrentRoot == "walk")
            {
                // Progress is current speed over the agent's maximum, clamped to 0..1. For
                // example, 1.5 of 3 gives 0.5, which WalkSpeedCurve maps to a value that is then
                // multiplied by WalkAnimationSpeed.
                float progress = Mathf.Clamp01(NavMeshAgent.velocity.magnitude / NavMeshAgent.speed);
                var track = AnimationController.GetTrack(AnimationType.Root);
                float speed = CharacterProperties.WalkSpeedCurve.Evaluate(progress);
                track.TimeScale = speed * CharacterProperties.WalkAnimationSpeed;
            }
        }

        /// <summary>
        /// Passes the action straight to the animation controller and returns whether it was set.
        /// </summary>
        public override bool SetAction(string animationName, params object[] properties)
        {
            return AnimationController.SetAction(animationName, properties);
        }
    }
}
