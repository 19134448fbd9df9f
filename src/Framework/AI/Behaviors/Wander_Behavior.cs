/*
 * Behavior whose tree runs a wander sequence: pick a position in the named area between the
 * minimum and maximum distances, walk there, then idle for a random pause. Under opt-in mode only
 * the JsonProperty fields are serialized.
 */
using BehaviorFramework;
using Newtonsoft.Json;

namespace Wytchwood.Behaviors
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WanderBehavior : Behavior
    {
        [JsonProperty]
        public string AreaName;

        [JsonProperty]
        public float MinWanderDistance = 5;
        [JsonProperty]
        public float MaxWanderDistance = 10;

        [JsonProperty]
        public float MovePauseTimeMin = 2;
        [JsonProperty]
        public float MovePauseTimeMax = 5;

        protected override void SetupTasks()
        {
            root = new RootTask(this);
            // The walk step reads the "WanderPosition" variable, so it has a target only if the
            // find step ahead of it leaves a position there.
            root.AddChild
            (
                new SequenceTask(this, true, false, false)
                       .AddChildren
                       (
                            new FindAreaWanderPositionTask(this, AreaName, MinWanderDistance, MaxWanderDistance),
                            new NavMeshWalkToPositionTask(this, 0.2f, "WanderPosition", 0, true),
                            new WaitTask(this, MovePauseTimeMin, MovePauseTimeMax, makeIdle: true)
                       )
            );

            base.SetupTasks();
        }
    }
}
