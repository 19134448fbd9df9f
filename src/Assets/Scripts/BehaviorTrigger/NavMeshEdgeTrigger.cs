/*
 * Each frame, fires the behavior while the owner stands closer than DistanceThreshold to the
 * nearest NavMesh edge, and undoes it otherwise. The NavMeshAgent is fetched lazily on the first
 * Update after the engine is ready. An optional area name narrows the edge search to that single
 * area.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    [Serializable]
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public class NavMeshEdgeTrigger : BehaviorTrigger
    {       
        public float DistanceThreshold = 0.5f;
        public string NavMeshArea;

        [JsonIgnore]
        private NavMeshAgent agent;
       

        public override void OnEnable(Behavior behavior)
        {
            base.OnEnable(behavior);
        }
        public override void Update()
        {
            if (!Engine.Instance.IsReady) return;
            if (agent == null)
            {
                agent = behavior.Owner.GetComponent<NavMeshAgent>();
                if (agent == null)
                {
                    Debug.LogError("A NavMeshEdgeTrigger behavior trigger has been added to an entity with no NavMeshAgent: " + behavior.Owner.name);
                    return;
                }
            }
           
            NavMeshHit hit;
            // -1 has every bit set, so as a mask it means all areas.
            int area = -1;

            if (!string.IsNullOrEmpty(NavMeshArea))
            {
                area = NavMesh.GetAreaFromName(NavMeshArea);
                if (area != -1)
                {
                    // GetAreaFromName returns an area index, but the mask needs that index's bit:
                    // index 3 becomes 1 << 3 = 8.
                    area = 1 << area;
                }
                else
                {
                    // An unknown area name throws from Update on every frame rather than falling
                    // back to all areas.
                    throw new Exception("Could not find NavMesh Area");
                }
            }
            // Finding no edge at all counts as not being near an edge.
            if (NavMesh.FindClosestEdge(agent.transform.position, out hit, area))
            {
                if (hit.distance < DistanceThreshold)
                {
                    OnEvent_Trigger();
                }
                else
                {
                    OnEvent_UndoTrigger();
                }
            }
            else
            {
                OnEvent_UndoTrigger();
            }
        }
        protected override string GetHelpBoxText()
        {
            return "The behavior will be triggered while this entity is within the distance threshold from the edge of the NavMesh. It is required that the entity has a NavMeshAgent component.";
        }
    }

}
