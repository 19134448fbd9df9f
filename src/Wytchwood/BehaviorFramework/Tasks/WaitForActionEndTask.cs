/*
 * Behavior task that stays Running until the owner's action animation track finishes. Setup caches
 * the SpineAnimationController, so it must run before OnStart, which subscribes to the action
 * track's Complete event; that handler sets Success.
 */
using BehaviorFramework;
using UnityEngine;
using Spine;

namespace Wytchwood
{
    public class WaitForActionEndTask : ActionTask
    {
        SpineAnimationController animController;

        public WaitForActionEndTask(Behavior behavior) : base(behavior) { }

        public override void Setup()
        {
            animController = behavior.Owner.GetComponent<SpineAnimationController>();
            base.Setup();
        }

        public override void OnStart()
        {
            animController.GetTrack(AnimationType.Action).Complete += OnActionComplete;
            state = TaskState.Running;
            base.OnStart();
        }

        public override TaskState Run()
        {
            state = base.Run();

            // Succeeds without waiting for Complete when the skeleton's GameObject is inactive or
            // CurrentAction is empty, whatever base.Run returned.
            if (!animController.SkeletonAnimation.gameObject.activeInHierarchy || string.IsNullOrEmpty(animController.CurrentAction))
                state = TaskState.Success;

            return state;
        }

        void OnActionComplete(TrackEntry entry)
        {
            state = TaskState.Success;
        }

        public override string ToString()
        {
            return "WaitForActionEnd";
        }
    }
}
