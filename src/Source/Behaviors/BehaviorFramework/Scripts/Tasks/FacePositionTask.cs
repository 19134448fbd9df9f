/*
 * Turns the owner's Character toward a transform's position. OnStart reads the position from the
 * getter, stores the direction, and locks the character's facing for Time seconds; Run succeeds
 * immediately.
 */
using BehaviorFramework;
using UnityEngine;
using System;

namespace Wytchwood.Behaviors
{
    public class FacePositionTask : ActionTask
    {
        private Character character;

        private Vector3 direction;
        private Vector3 position;
        public Vector3 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                // Normalized from owner to target, including any height difference; if the two
                // positions coincide, Vector3.Normalize yields zero.
                direction = Vector3.Normalize(position - behavior.Owner.transform.position);
            }
        }

        /// <summary>
        /// Lock length in seconds; this field hides UnityEngine.Time, which is why OnStart spells
        /// out UnityEngine.Time.time.
        /// </summary>
        public float Time = 1f;

        Func<Transform> valueGetter;

        public FacePositionTask(Behavior behavior, float time, Func<Transform> valueGetter) : base(behavior)
        {
            Time = time;
            this.valueGetter = valueGetter;
        }

        public override void Setup()
        {
            base.Setup();
            // Setup must run before OnStart, which writes to this Character.
            character = behavior.Owner.GetComponent<Character>();
        }

        public override void OnStart()
        {
            base.OnStart();

            Position = valueGetter().position;

            character.TargetFacingDir = direction;
            character.LockTargetFacingUntil = UnityEngine.Time.time + Time;
        }

        public override TaskState Run()
        {
            base.Run();

            state = TaskState.Success;
            return state;
        }

        public override string ToString()
        {
            return "FaceDirection";
        }
    }
}
