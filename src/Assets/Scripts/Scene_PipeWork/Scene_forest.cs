/*
 * Polls every 0.01 seconds until the Engine singleton reports IsReady, then marks the visit-forest
 * objective complete when the scene starts.
 */
using System.Collections;
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class Scene_forest : MonoBehaviour
    {
        public WytchQuestObjective Obj_VisitForest;

		IEnumerator Start()
		{
            while (!MonoBehaviourSingleton<Engine>.Instance
                       .IsReady)
            {
                yield return new WaitForSeconds(0.01f);
            }

            Obj_VisitForest.SetComplete(false);
		}
    }
}
