/*
 * Scores 1 when any entity carrying one of the given keywords lies within range of the behavior's
 * owner, and 0 otherwise, while remembering the nearest such entity. Calculate overlaps a sphere
 * of colliders and skips non-entities and, if asked, defeated ones. ClosestResult then hands out
 * the cached hit until its collider is destroyed.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsEntityInRangeFactor : Factor
	{
		/// <summary>
		/// Shared by every instance, so each Calculate overwrites it, and only the first 100
		/// overlaps are seen.
		/// </summary>
		static Collider[] colliderResults = new Collider[100];

		float range;
		bool ignoreDefeated;
		List<KeyWord> entityKeywords;
		TrackNearbyResult closestResult;
		public TrackNearbyResult ClosestResult
		{
			get
			{
				// Unity's null check also catches destroyed objects, so a hit whose collider was
				// destroyed since the last Calculate is dropped here.
				if (closestResult == null || closestResult.Collider == null || closestResult.Collider.gameObject == null)
				{
					closestResult = null;
					return null;
				}

				return closestResult;
			}
		}

		public IsEntityInRangeFactor(Behavior behavior, float range, List<KeyWord> threatKeywords, bool ignoreDefeated = false) :
			base(behavior, "IsThreatInRange")
		{
			this.range = range;
			entityKeywords = threatKeywords;
			this.ignoreDefeated = ignoreDefeated;
		}

		protected override float Calculate()
		{
			float closestDist = float.MaxValue;
			closestResult = null;

			int hits = Physics.OverlapSphereNonAlloc(behavior.Owner.transform.position, range, colliderResults);

			for (int i = 0; i < hits; i++)
			{
				Collider hitCollider = colliderResults[i];
				Entity entity = hitCollider.GetComponent<Entity>();

				if (entity == null)
					continue;

				if(ignoreDefeated && hitCollider.GetComponent<Defeated>())
				{
					continue;
				}

				foreach (KeyWord keyword in entityKeywords)
				{
					if (KeywordFunctions.ContainsKeyword(entity.Keywords, keyword))
					{
						Vector3 relativeToBehaviorOwner = entity.transform.position - behavior.Owner.transform.position;
						float dist = Vector3.Distance(entity.transform.position, behavior.Owner.transform.position);

						// Strict comparison keeps the first of equally distant entities; with
						// matches at 5 and 3 units, the result ends at 3.
						if(dist < closestDist)
						{
							closestDist = dist;

							closestResult = new TrackNearbyResult();
							closestResult.Collider = hitCollider;
							closestResult.Distance = dist;
							closestResult.RelativeToTracker = relativeToBehaviorOwner;
						}

						break;
					}
				}

			}

			return closestResult != null ? 1.0f : 0.0f;
		}
	}
}
