/*
 * Scores 1 while AreaManager reports the owner inside the area named by AreaName, which is set at
 * construction, and 0 otherwise.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood.Behaviors
{
	public class IsInAreaFactor : Factor
	{
		public string AreaName;

		public IsInAreaFactor(Behavior behavior, string areaName) :
			base(behavior, "IsInArea")
		{
			AreaName = areaName;
		}

		protected override float Calculate()
		{
			if (!AreaManager.Instance.IsInArea(AreaName, behavior.Owner))
				return 0.0f;

			return 1.0f;
		}
	}
}
