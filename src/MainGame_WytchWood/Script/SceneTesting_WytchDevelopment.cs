/*
 * Holds inspector settings for a test start: objectives to complete, recipes to learn, an optional
 * preset, a start spot and a full-map toggle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
	public class SceneTesting : MonoBehaviour
	{
		public List<WytchQuestObjective> CompleteObjectives;
		public List<Recipe> LearntRecipes;

		public bool usePreset;

		public StartPreset startPreset;
		public Transform TestStartSpot;

		public bool ViewAllMap = false;
	}
}
