/*
 * Scans the owner's surroundings each run for the closest entity carrying any of the configured
 * keywords, and publishes it through three public fields: TargetEntity, DistanceFromTarget and
 * RelativeToTarget. Candidates come from a physics sphere query filtered by a layer mask built
 * from the same keywords. The owner, dying characters and non-interactable characters are skipped.
 * Success means a target was found; on Failure TargetEntity is null.
 */
using System.Collections.Generic;
using BehaviorFramework;
using UnityEngine;
using MBEvents;

namespace Wytchwood.Behaviors
{
    public class FindNearestEntityTask : ActionTask
    {
        public Transform TargetEntity;
        public float DistanceFromTarget;
        public Vector3 RelativeToTarget;

        private float range;
        private List<KeyWord> entityKeywords;
        private Collider[] colliderResults;
        private LayerMask colliderLayerMask;
        private bool prioritizePlayer;
        private KeyWord playerKeyWord;
        public FindNearestEntityTask(Behavior behavior, List<KeyWord> entityKeywords, float range = 10.0f, bool prioritizePlayer = false) : base(behavior)
        {
            this.entityKeywords = entityKeywords;
            this.range = range;
            this.prioritizePlayer = prioritizePlayer;

            colliderLayerMask = entityKeywords.ToLayerMask();        
            // The buffer is sized once from MaxTrackResults, and colliders beyond that count in a
            // single query are dropped, so a crowded area can hide the true nearest entity.
            colliderResults = new Collider[Engine.Instance.CharacterAISettings.MaxTrackResults];

            // If the lookup fails, only an error is logged and playerKeyWord keeps its default, so
            // construction still completes.
            if (!Engine.Keywords.TryGetValue("Player", out this.playerKeyWord))
            {
                Debug.LogError("Could not find the 'Player' Keyword");
            }
        }
        
        public override TaskState Run()
        {
            base.Run();
            int numResults = Physics.OverlapSphereNonAlloc(behavior.Owner.transform.position, range, colliderResults, colliderLayerMask);

            Entity closest = null;
            float closestDist = float.MaxValue;
            // Reset on each run so a failed search never leaves a stale offset behind.
            RelativeToTarget = Vector3.zero;
            for (int i = 0; i < numResults; ++i)
            {
                Entity ent = colliderResults[i].GetComponent<Entity>();
                
                if (ent != null && ent.gameObject != behavior.Owner)
                {
                    if (ent.Character)
                    {
                        if (ent.Character.IsDying)
                            continue;

                        if (ent.Character.DisableInteraction)
                            continue;

                        // The player is ignored while the engine has delayed events queued.
                        if (ent.Character is PlayerCharacter && Engine.Instance.delayedEventsQueued)
                            continue;
                    }

                    // With prioritizePlayer set, the first player-tagged entity in query order
                    // wins outright and ends the scan, even if a closer matching entity was seen
                    // earlier.
                    if (prioritizePlayer)
                    {
                        if (KeywordFunctions.ContainsKeyword(ent.Keywords, this.playerKeyWord))
                        {
                            closest = ent;
                            closestDist = Vector3.Distance(ent.transform.position, behavior.Owner.transform.position);
                            break;
                        }
                    }
                    
                    // An entity matching several keywords is measured once per match; each gives
                    // the same distance, so the outcome is unchanged.
                    foreach (KeyWord key in entityKeywords)
                    {
                        if (KeywordFunctions.ContainsKeyword(ent.Keywords, key))
                        {
                            float dist = Vector3.Distance(ent.transform.position, behavior.Owner.transform.position);
                            
                            if (dist < closestDist)
                            {
                                closest = ent;
                                closestDist = dist;
                            }
                        }
                    }
                }
            }

            if (closest != null)
            {
                TargetEntity = closest.transform;
                RelativeToTarget = TargetEntity.transform.position - behavior.Owner.transform.position;
            }
            else
            {
                TargetEntity = null;
            }

            // When nothing matched this stays float.MaxValue, so readers should check TargetEntity
            // before trusting the distance.
            DistanceFromTarget = closestDist;

            if (closest != null)
                state = TaskState.Success;
            else
                state = TaskState.Failure;
            
            return state;
        }

        public override string ToString()
        {
            return "FindNearestEntityTask";
        }
    }
}
