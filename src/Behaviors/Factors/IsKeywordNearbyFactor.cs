/*
 * Reports 1 when an entity tagged with any of the listed keywords is within range of the
 * behavior's owner, and 0 otherwise, caching the nearest match. Calculate overlaps a sphere and
 * tracks the smallest distance. ClosestResult returns that cache and clears it once the matched
 * collider is destroyed.
 */
using System.Collections.Generic;
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsKeywordNearbyFactor : Factor
	{
		private Collider[] colliderResults;
		private List<KeyWord> keywords;
		private float range;
		private TrackNearbyResult closestResult;
		public TrackNearbyResult ClosestResult
		{
			get
			{
				if (closestResult == null || closestResult.Collider == null || closestResult.Collider.gameObject == null)
				{
					closestResult = null;
					return null;
				}

				return closestResult;
			}
		}


		public IsKeywordNearbyFactor(Behavior behavior, List<KeyWord> keywords, float range) : base(behavior, "IsKeywordNearby")
		{
			// Each instance gets its own buffer sized from the AI settings, and overlaps beyond
			// that size are not returned.
			colliderResults = new Collider[Engine.Instance.CharacterAISettings.MaxTrackResults];
			this.keywords = keywords;
			this.range = range;
		}

		protected override float Calculate()
		{
			float closestDist = float.MaxValue;
			closestResult = null;
		
			int hits = Physics.OverlapSphereNonAlloc(behavior.Owner.transform.position, range, colliderResults);

			for(int i = 0; i < hits; i++)
			{
				Collider hitCollider = colliderResults[i];
				Entity entity = hitCollider.GetComponent<Entity>();

				foreach(KeyWord keyword in keywords)
				{
					// Colliders without an Entity are passed over, and defeated entities are not
					// filtered here.
					if(entity != null && KeywordFunctions.ContainsKeyword(entity.Keywords, keyword))
					{
						Vector3 relativeToBehaviorOwner = entity.transform.position - behavior.Owner.transform.position;
						float dist = Vector3.Distance(entity.transform.position, behavior.Owner.transform.position);

						if(dist < closestDist)
						{
							closestDist = dist;

							closestResult = new TrackNearbyResult();
							closestResult.Collider = hitCollider;
							closestResult.Distance = dist;
							closestResult.RelativeToTracker = relativeToBehaviorOwner;
						}

						// One matching keyword is enough, so each entity is measured at most once.
						break;
					}
				}
			}
	
			return closestResult != null ? 1f : 0.0f;
		}
	}
}
