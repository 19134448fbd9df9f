/*
 * Drives a Spine character whose root animation comes from only three states: death, hidden, and
 * moving or idle. It has no sleep, recover or run roots. A separate secondary glow track plays
 * whenever it is awake, and its speed follows the agent's speed the same way the walk root does.
 * Its hidden state also controls particle effects through a condition closure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wytchwood;

public class Wisp : Character
{

    protected override System.Collections.IEnumerator Start()
    {
        yield return base.Start();



    }

    public override Func<bool> GetStateParticlePlayConditions(StateParticleEffectEntry entry)
    {
        if(entry.State == "IsHidden")
        {
            // The closure reads IsHidden each time it is evaluated; invert makes the effect play
            // while the wisp is visible.
            return () => entry.invert ? !IsHidden : IsHidden;
        }

        return base.GetStateParticlePlayConditions(entry);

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

        float velocity = NavMeshAgent != null ? NavMeshAgent.velocity.magnitude * movementMultiplier : 0;

        if (setToDie)
        {
            if (currentRoot != "death")
            {
                AnimationController.SetRoot("death");

                // If the death root did not take, Die runs immediately; otherwise movement stops.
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
        else if (IsHidden)
        {
            if (currentRoot != "hidden")
            {
                // Guarded by the root check, so the disappear action fires once on entering
                // hidden, not every frame.
                SetAction("disapear");
                AnimationController.SetRoot("hidden");
            }
        }
        else
        {

            if (velocity <= 0.001f)
            {
                if (currentRoot != "idle")
                {
                    AnimationController.SetRoot("idle");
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

        if (AnimationController.CurrentRoot == "walk")
        {
            float normalisedVelocity = Mathf.Clamp01(NavMeshAgent.velocity.magnitude / NavMeshAgent.speed);

            Spine.TrackEntry trackEntry = AnimationController.GetTrack(AnimationType.Root);

            float targetSpeed = CharacterProperties.WalkSpeedCurve.Evaluate(normalisedVelocity);

            trackEntry.TimeScale = targetSpeed * CharacterProperties.WalkAnimationSpeed;
        }

    }

    protected override void UpdateSecondaryAnimation()
    {
        // Runs after the base, so the glow track chosen below is the last secondary set in this
        // call.
        base.UpdateSecondaryAnimation();

        // Only starts the glow while awake; once it is playing it is not removed here if the wisp
        // later sleeps.
        if (!IsSleeping && AnimationController.CurrentSecondary != "glow_track")
        {
            AnimationController.SetSecondary("glow_track");
        }

        if(AnimationController.CurrentSecondary == "glow_track")
        {
            // Example: agent velocity 2 with speed 4 gives 0.5; the curve value at 0.5 times
            // WalkAnimationSpeed becomes the glow's time scale.
            float normalisedVelocity = Mathf.Clamp01(NavMeshAgent.velocity.magnitude / NavMeshAgent.speed);

            Spine.TrackEntry trackEntry = AnimationController.GetTrack(AnimationType.Secondary);

            float targetSpeed = CharacterProperties.WalkSpeedCurve.Evaluate(normalisedVelocity);

            trackEntry.TimeScale = targetSpeed * CharacterProperties.WalkAnimationSpeed;
        }

    }
}
