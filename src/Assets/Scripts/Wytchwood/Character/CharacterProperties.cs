/*
 * Per-character tuning asset for awareness and interaction ranges, movement speeds and ramp
 * curves, throw strength, and the hurt and wake-up timers. Each curve defaults to a straight line
 * from (0,0) to (1,1), so it returns its input unchanged until edited.
 */
using UnityEngine;

namespace Wytchwood
{
    public class CharacterProperties : ScriptableObject
    {
        [Header("Awareness and interaction")]
        public float AwarenessDistance = 8f;
        public float AwarenessBuffer = 1f;
        public float MaxInteractDistance = 1.5f;
        /// <summary>
        /// By default a throw reaches 8 units, against 1.5 for a plain interaction.
        /// </summary>
        public float MaxInteractThrowDistance = 8f;
        public float InteractDistance = 1f;
        public float AttackThreshold = 1f;
        public float AttackDistance = 1.5f;

        [Header("Movement")]
        public float RampTime = 0.2f;
        public AnimationCurve MoveRampUpCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve MoveRampDownCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve WalkSpeedCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public float ZSpeedMultiplier = 1f;
        public float WalkSpeed = 2f;
        public float RunSpeed = 4f;
        public float CheatWalkSpeed = 10f;
        public float PathSpeedMultiplier = 1.25f;
        public float SlowZoneSpeedMultiplier = 0.5f;
        public float ThrowStrength = 10f;
        public float WalkAnimationSpeed = 1f;

        [Header("Timers")]
        public float HurtCooldownTime = 1f;
        public float PreventAttacksOnWakeupTime = 2f;
    }
}
