/*
 * Conditional task that gathers colliders within Range of the owner, keeps those whose Entity
 * matches Keywords, and passes when any match remains. On a pass it writes the first match's
 * position into the variable created in Setup, so Setup must run before OnStart. Both buffers are
 * sized once from the engine's MaxTrackResults setting and reused on every start.
 */
using System.Collections.Generic;
using BehaviorFramework;
using UnityEngine;

namespace Wytchwood.Behaviors
{
    public class IfFindNearbyKeywordPositionTask : ConditionalTask
    {
        public float Range = 5;
        public List<KeyWord> Keywords;
        public List<TrackNearbyResult> Results;

        /// <summary>
        /// Fixed-size buffer for OverlapSphereNonAlloc; hits beyond its length are dropped.
        /// </summary>
        private Collider[] colliderResults;
        private int numResults;
        public bool ExcludeSelf = true;
        private string resultPosVarName;

        public IfFindNearbyKeywordPositionTask(Behavior behavior, List<KeyWord> keywords, float range, string resultPosVarName, Task trueTask, Task falseTask) : base(behavior, null, trueTask, falseTask)
        {
            Results = new List<TrackNearbyResult>(MBEvents.MonoBehaviourSingleton<Engine>.Instance.CharacterAISettings.MaxTrackResults);
            colliderResults = new Collider[MBEvents.MonoBehaviourSingleton<Engine>.Instance.CharacterAISettings.MaxTrackResults];
            Keywords = keywords;
            Range = range;
            this.resultPosVarName = resultPosVarName;
        }

        public override void Setup()
        {
            base.Setup();
            behavior.CreateVariable(resultPosVarName);
        }

        public override void OnStart()
        {
            numResults = Physics.OverlapSphereNonAlloc(behavior.Owner.transform.position, Range, colliderResults);
            // A full buffer means more colliders may have been in range than were returned: with
            // MaxTrackResults 16 and 20 colliders nearby, only 16 are examined.
            if (numResults == MBEvents.MonoBehaviourSingleton<Engine>.Instance.CharacterAISettings.MaxTrackResults)
                Debug.LogWarning(behavior.Owner.name + ": Number of track results hit max amount, probably missing some.");

            Results.Clear();
            for (int i = 0; i < numResults; i++)
            {
                Collider collider = colliderResults[i];
                GameObject gameObject = collider.gameObject;

                // Only the collider's own GameObject is checked, so a collider on a child of an
                // Entity is skipped.
                Entity entity = collider.gameObject.GetComponent<Entity>();

                if (ExcludeSelf && behavior.Owner.gameObject == gameObject) continue;

                if (entity == null) continue;

                if (!KeywordFunctions.ContainsKeywords(entity.Keywords, Keywords)) continue;

                Vector3 relative = gameObject.transform.position - behavior.Owner.transform.position;
                float distance = relative.magnitude;

                TrackNearbyResult res = new TrackNearbyResult();
                res.Collider = collider;
                res.Distance = distance;
                res.RelativeToTracker = relative;

                Results.Add(res);
            }

            conditionResult = Results.Count > 0;
            // Results keep the order OverlapSphereNonAlloc returned, with no sort by Distance, so
            // index 0 is the first match found.
            if (conditionResult) behavior.SetVariable(resultPosVarName, Results[0].Collider.transform.position);
        }
    }
}
