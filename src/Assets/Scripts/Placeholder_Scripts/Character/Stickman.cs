/*
 * Picks this character's Spine root animation every update from its state flags, checking them in
 * the order death, sleeping, hidden, recovering, then movement. While it walks, playback speed is
 * rescaled from the agent's speed. An incapacitated flag set through SetIncapacitated freezes the
 * agent's position and also drives particle effects through a condition closure.
 */
using System;
using System.Collections;
using UnityEngine;
using Wytchwood;

public class Stickman : Character, IIncapacitatable
{
    public bool IsIncapacitated { get; set; }

    protected override System.Collections.IEnumerator Start()
    {
        yield return base.Start();

    }

    public override Func<bool> GetStateParticlePlayConditions(StateParticleEffectEntry entry)
    {
        // The closure reads IsIncapacitated each time it runs, so it always sees the live value;
        // with invert set it plays while the character is not incapacitated.
        if (entry.State == "IsIncapacitated")
        {
            return () => entry.invert ? !IsIncapacitated : IsIncapacitated;
        }

        return base.GetStateParticlePlayConditions(entry);

    }

    protected override void SetOrientationBones()
    {
        AnimationController.AddOrientationBone("body");
    }

    protected override void UpdateRootAnimation()
    {

        if (AnimationController == null)
        {
            return;
        }

        if(CustomAnimations)
        {
            return;
        }

        string currentRoot = AnimationController.CurrentRoot;

        // Speed is scaled by movementMultiplier; with no agent it is 0, which lands in the idle
        // branch.
        float velocity = NavMeshAgent != null ? NavMeshAgent.velocity.magnitude * movementMultiplier : 0;

        if (setToDie)
        {
            if (currentRoot != "death")
            {
                AnimationController.SetRoot("death");

                // If SetRoot really switched to death, movement stops and the animation plays; if
                // the root did not change, Die runs at once instead.
                if(AnimationController.CurrentRoot == "death")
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
            if (currentRoot != "sleep")
            {
                AnimationController.SetRoot("sleep");
            }
        }
        else if (IsHidden)
        {
            // Hidden reuses the same sleep root as sleeping.
            if (currentRoot != "sleep")
            {
                AnimationController.SetRoot("sleep");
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
            // Anything at or below 0.001 counts as standing still; when moving with
            // NoMoveAnimations set, no branch runs and the current root stays.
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

        // Example: agent velocity 1.5 with speed 3 gives 0.5, the curve is sampled at 0.5 and
        // multiplied by WalkAnimationSpeed; this uses the raw velocity, not the movementMultiplier
        // value.
        if (AnimationController.CurrentRoot == "walk")
        {
            float normalisedVelocity = Mathf.Clamp01(NavMeshAgent.velocity.magnitude / NavMeshAgent.speed);

            Spine.TrackEntry trackEntry = AnimationController.GetTrack(AnimationType.Root);

            float targetSpeed = CharacterProperties.WalkSpeedCurve.Evaluate(normalisedVelocity);

            trackEntry.TimeScale = targetSpeed * CharacterProperties.WalkAnimationSpeed;
        }
    }

    protected override void SetupAnimations()
    {
        base.SetupAnimations();

        AnimationController.SetFootstepBone(0, 0, "footstep_left");
        AnimationController.SetFootstepBone(1, 0, "footstep_right");


    }

    [BehaviorCharacterState()]
    public void SetIncapacitated(bool isIncapacitated)
    {
        // Cancels any playing action and turns off updatePosition, so the agent keeps simulating
        // but no longer moves the transform; clearing the flag turns it back on.
        if (isIncapacitated)
        {
            AnimationController.StopAction();

            IsIncapacitated = true;
            NavMeshAgent.updatePosition = false;

            return;
        }

        IsIncapacitated = false;
        NavMeshAgent.updatePosition = true;
    }

    public void OnIncapacitated()
    {
    }
}
