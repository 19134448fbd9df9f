/*
 * Drives a Spine character that starts asleep and wakes only when Discover(true) is called. Each
 * update it chooses a root animation from its state flags, with its own roots for sleeping and
 * hidden. While it walks, playback speed is rescaled from the agent's speed.
 */
using System.Collections;
using UnityEngine;
using Wytchwood;

public class Vegfella : Character
{
    protected override IEnumerator Start()
    {
        yield return base.Start();

        // Set after base Start finishes, so the character is asleep from its first update.
        IsSleeping = true;
    }
    
    public void Discover(bool discovered)
    {
        // Discover(false) puts it back to sleep.
        IsSleeping = !discovered;
    }

    protected override void UpdateRootAnimation()
    {
        if (AnimationController == null)
        {
            return;
        }

        if (CustomAnimations)
        {
            return;
        }

        string currentRoot = AnimationController.CurrentRoot;

        // With no agent, speed is 0 and the idle branch is chosen.
        float velocity = NavMeshAgent != null ? NavMeshAgent.velocity.magnitude * movementMultiplier : 0;

        if (setToDie)
        {
            if (currentRoot != "death")
            {
                AnimationController.SetRoot("death");

                // A death root that did not take falls back to calling Die right away; otherwise
                // movement stops while the animation plays.
                if (AnimationController.CurrentRoot == "death")
                {
                    StopMovement();
                }
                else
                {
                    Die();
                }

            }
        }
        else if (IsSleeping)
        {
            if (currentRoot != "sleep_veg")
            {
                AnimationController.SetRoot("sleep_veg");
            }
        }
        else if (IsHidden)
        {
            if (currentRoot != "hidden")
            {
                AnimationController.SetRoot("hidden");
            }
        }
        else if (IsRecovering)
        {
            if (currentRoot != "recover")
            {
                AnimationController.SetRoot("recover");
            }
        }
        else
        {
            // At or below 0.001 counts as still; while moving with NoMoveAnimations set, the root
            // is left unchanged.
            if (velocity <= 0.001f)
            {
                if (currentRoot != "idle")
                {
                    AnimationController.SetRoot("idle");
                }
            }
            else if (velocity > 0 && !NoMoveAnimations)
            {
                if (IsRunning)
                {
                    if (currentRoot != "run")
                    {
                        AnimationController.SetRoot("run");
                    }
                }
                else
                {
                    if (currentRoot != "walk")
                    {
                        AnimationController.SetRoot("walk");
                    }
                }
            }
        }

        if (AnimationController.CurrentRoot == "walk")
        {
            // Ratio of agent speed to its maximum, clamped to 0..1; the curve maps it to a rate
            // that WalkAnimationSpeed then scales.
            float normalisedVelocity = Mathf.Clamp01(NavMeshAgent.velocity.magnitude / NavMeshAgent.speed);

            Spine.TrackEntry trackEntry = AnimationController.GetTrack(AnimationType.Root);

            float targetSpeed = CharacterProperties.WalkSpeedCurve.Evaluate(normalisedVelocity);

            trackEntry.TimeScale = targetSpeed * CharacterProperties.WalkAnimationSpeed;
        }
    }
}
