/*
 * Walks the owner toward a target position on the NavMesh, reporting Running until it is within
 * StoppingDistance on the horizontal plane and then Success. Run reads the target through the
 * virtual GetPosition every tick, so subclasses can supply moving targets and signal Failure by
 * setting state before Run checks it. The destination is sent to the agent once, or every tick
 * when followingTransform is set. Setup must run before Run or OnReset, since both use the cached
 * agent and the speed captured there, which arrival and OnReset restore.
 */
using BehaviorFramework;
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood.Behaviors
{
    public class NavMeshWalkToPositionTask : ActionTask
    {
        /// <summary>
        /// Limit on zero-velocity ticks counted since the destination was first set; the counter is
        /// not cleared when the agent moves again, so the ticks need not be consecutive.
        /// </summary>
        private const int NumberStuckFramesToFail = 100;
        
        public float PathUpdateRate = 0.1f;
        public float StoppingDistance;

        /// <summary>
        /// When true, SetDestination is repeated every tick so a moving target is tracked;
        /// subclasses set this.
        /// </summary>
        protected bool followingTransform;
        /// <summary>
        /// When false, the task succeeds as soon as the agent accepts a destination, without
        /// waiting for arrival.
        /// </summary>
        protected bool requireCompletion;

        private string posVarName;
        private NavMeshAgent agent;
        private float agentSpeed;
        private float originalSpeed;
        private bool isDestSet;
        private int agentStuckFrameCounter;
        /// <summary>
        /// Never cleared and shared by Run and OnReset, so the off-mesh warning is logged at most
        /// once per task instance.
        /// </summary>
        private bool gaveWarning;

        /// <summary>
        /// An agentSpeed of 0, the default, leaves the character's speed unchanged while walking.
        /// </summary>
        public NavMeshWalkToPositionTask(Behavior behavior, float stoppingDistance, string posVarName, float agentSpeed = 0, bool requireCompletion = true) : base(behavior)
        {
            this.posVarName = posVarName;
            this.agentSpeed = agentSpeed;
            this.requireCompletion = requireCompletion;            
            this.StoppingDistance = stoppingDistance;
        }

        public override void Setup()
        {
            // The owner must carry a NavMeshAgent; the speed read here is the baseline restored on
            // arrival and on reset.
            agent = behavior.Owner.GetComponent<NavMeshAgent>();
            originalSpeed = agent.speed;
        }

        protected virtual Vector3 GetPosition()
        {
            return behavior.GetVariable<Vector3>(posVarName);
        }

        public override TaskState Run()
        {
            base.Run();
            
            // GetPosition may set state to Failure in a subclass, so it has to be called before
            // the check below.
            Vector3 destination = GetPosition();

            if (state == TaskState.Failure)
            {
                return state;
            }

            Character character = behavior.Owner.GetComponent<Character>();
            if (character != null)
            {
                character.DebugGoToDestination = destination;
            }
            
            // Height is ignored: a target 5 units above but 0.2 away horizontally counts as
            // reached with a StoppingDistance of 0.3.
            Vector3 delta = destination - behavior.Owner.transform.position;
            delta.y = 0;

            if (delta.magnitude <= StoppingDistance)
            {
                // Clearing the path and velocity makes the agent stop in place instead of
                // continuing along its old path.
                if (character != null)
                {
                    character.SetAgentSpeed(originalSpeed);
                    character.TargetMoveDir = Vector3.zero;
                    if (character.NavMeshAgent != null)
                    {
                        character.NavMeshAgent.ResetPath();
                        character.NavMeshAgent.velocity = Vector3.zero;
                    }
                }
                state = TaskState.Success;
                return state;
            }

            // The speed override is reapplied on every tick until arrival.
            if (agentSpeed > 0 && character != null)
            {
                character.SetAgentSpeed(agentSpeed);
            }

            if (!isDestSet || followingTransform)
            {
                if (!isDestSet)
                {
                    // A fresh destination after a reset starts the stuck count from zero.
                    agentStuckFrameCounter = 0;
                }
                // Nothing is set and isDestSet stays false, so the next tick tries again.
                if (!agent.isOnNavMesh)
                {
                    // Note: Some tasks do not require the SetDestination call, such as SummonTask, but may not be on the navMesh
                    if (gaveWarning == false)
                    {
                        gaveWarning = true;
                        Debug.LogWarning($"{behavior.Owner} SetDestination failed. Not on a NavMesh", behavior.Owner);                        
                    }
                }
                else if (agent.SetDestination(destination))
                {
                    isDestSet = true;

                    if (!requireCompletion)
                    {
                        state = TaskState.Success;
                        return state;
                    }
                }
                else
                {
                    // isDestSet stays false, so the call is retried on the next tick.
                    Debug.LogWarning($"{behavior.Owner} SetDestination failed. Position: {behavior.Owner.transform.position}", behavior.Owner);                    
                }
            }

            // Example: an agent that never starts moving fails on the 100th tick that reaches this
            // check.
            if (agent.velocity == Vector3.zero)
            {
                agentStuckFrameCounter++;

                if (agentStuckFrameCounter >= NumberStuckFramesToFail)
                {
                    state = TaskState.Failure;
                    return state;
                }                
            }
            
            state = TaskState.Running;
            return state;
        }

        public override void OnReset()
        {
            // Clearing this makes the next Run resend the destination and zero the stuck counter.
            isDestSet = false;
            if (!agent.isOnNavMesh)
            {
                // Note: Some tasks do not require the SetDestination call, such as SummonTask, but may not be on the navMesh
                if (gaveWarning == false)
                {
                    gaveWarning = true;
                    Debug.LogWarning($"{behavior.Owner} ResetPath failed, not on a NavMesh", behavior.Owner);                        
                }
            }
            else 
            {
                agent.ResetPath();

            }
            Character character = behavior.Owner.GetComponent<Character>();
            if (character != null)
            {
                character.SetAgentSpeed(originalSpeed);
            }
            
            base.OnReset();
        }

        public override string ToString()
        {
            return "NavMeshWalkToPosition"; 
        }
    }
}
