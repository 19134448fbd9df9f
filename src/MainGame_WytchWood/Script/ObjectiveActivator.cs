/*
 * Base for components that hold a quest objective. Subclasses override OnSceneStart, which does
 * nothing by default.
 */
using UnityEngine;

namespace Wytchwood
{
	public abstract class ObjectiveActivator : MonoBehaviour
    {
        public WytchQuestObjective Objective;
        public bool DebugThis;

        public const bool DebugAll = false;

		public virtual void OnSceneStart()
        {

        }
    }
}
