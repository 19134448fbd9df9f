/*
 * Steers the owner horizontally toward a position read from a behavior variable at start, tagging
 * its entity with the Flying keyword while it is far away. The keyword is added in OnStart and
 * removed once the owner is within BeginLandDistance. The task succeeds within EndWithinDistance.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class FlyToTask : ActionTask
    {
        public float BeginLandDistance;
        public float EndWithinDistance;
        public Vector3 Position;

        private string posVarName;
        private Character character;
        private Entity ent;

        public FlyToTask(Behavior behavior, string posVarName, float beginLandDistance,
            float endWithinDistance = 0.3f) : base(behavior)
        {
            this.posVarName = posVarName;
            this.BeginLandDistance = beginLandDistance;
            this.EndWithinDistance = endWithinDistance;
        }

        public override void Setup()
        {
            base.Setup();
            // Character and Entity are cached here, and OnStart and Run use both without checks,
            // so the owner must carry both.
            character = behavior.Owner.GetComponent<Character>();
            ent = behavior.Owner.GetComponent<Entity>();
        }

        public override void OnStart()
        {
            base.OnStart();
            // The target is read once per start, so later changes to the variable are not followed
            // until the task restarts.
            Position = behavior.GetVariable<Vector3>(posVarName);
            var flyingKeyword = Engine.Keywords["Flying"];
            if (flyingKeyword)
            {
                KeywordFunctions.AddKeyword(ref ent.Keywords, flyingKeyword);
            }
        }

        public override TaskState Run()
        {
            base.Run();
            var delta = this.Position - behavior.Owner.transform.position;
            // Flying up and down is jank, consider it a 2d problem
            delta.y = 0;
            // With BeginLandDistance 2 and EndWithinDistance 0.3, a gap of 1.5 removes Flying but
            // keeps moving, while a gap of 0.2 succeeds.
            if (delta.magnitude < EndWithinDistance)
            {
                state = TaskState.Success;
            }
            else if (delta.magnitude < BeginLandDistance)
            {
                var flyingKeyword = Engine.Keywords["Flying"];
                if (flyingKeyword)
                {
                    KeywordFunctions.RemoveKeyword(ref ent.Keywords, flyingKeyword);
                }

                state = TaskState.Running;
                character.TargetMoveDir = delta.normalized;
            }
            else
            {
                state = TaskState.Running;
                character.TargetMoveDir = delta.normalized;
            }

            return state;
        }

        public override string ToString()
        {
            return "FlyTo";
        }
    }
}
