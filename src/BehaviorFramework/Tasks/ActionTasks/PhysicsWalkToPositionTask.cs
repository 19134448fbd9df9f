/*
 * Pushes the owner's Rigidbody toward a target position with a force scaled by a speed read from a
 * behavior variable, and caps the resulting speed. This repeats each run until the owner is within
 * the stopping distance horizontally.
 */
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class PhysicsWalkToPositionTask : ActionTask
    {
        private float maxSpeed;
        private float stoppingDistance;
        private string posVarName;
        private string moveSpeedVarName;

        private Rigidbody body;
        
        public PhysicsWalkToPositionTask(Behavior behavior, string moveSpeedVarName, float maxSpeed, float stoppingDistance, string posVarName) : base(behavior)
        {
            this.moveSpeedVarName = moveSpeedVarName;
            this.maxSpeed = maxSpeed;
            this.posVarName = posVarName;
            this.stoppingDistance = stoppingDistance;
        }
        
        public override void OnStart()
        {
            // The Rigidbody is fetched on each start, so Run must not be called before OnStart.
            body = behavior.Owner.GetComponent<Rigidbody>();
            
            base.OnStart();
        }

        protected virtual Vector3 GetPosition()
        {
            return behavior.GetVariable<Vector3>(posVarName);
        }

        public override TaskState Run()
        {
            base.Run();

            Vector3 destination = GetPosition();
            float moveSpeed = behavior.GetVariable<float>(moveSpeedVarName);
            
            // Checked after GetPosition so that an override can report Failure by setting state.
            if (state == TaskState.Failure)
            {
                return state;
            }
            
            Vector3 delta = destination - behavior.Owner.transform.position;
            delta.y = 0;
            
            if (delta.magnitude <= stoppingDistance)
            {
                state = TaskState.Success;
                return state;
            }
            
            // Force is added on every run, so speed builds up over several runs until the cap
            // below applies.
            body.AddForce(delta.normalized * moveSpeed);

            // The cap covers the full velocity, vertical part included: with maxSpeed 5, a
            // velocity of (3,0,4.5), about 5.41 long, becomes about (2.77,0,4.16).
            if (body.velocity.magnitude > maxSpeed)
            {
                body.velocity = body.velocity.normalized * maxSpeed;
            }
            
            state = TaskState.Running;
            return state;
        }

        public override string ToString()
        {
            return "PhysicsWalkToPosition"; 
        }
    }
}
