/*
 * Links witch-house tutorial objectives to game events once the Engine is ready. Inspection and
 * the inspector indicator are allowed only after Obj_FindGoat is complete. Entering the map and
 * using the powder each complete their own objective the first time they happen.
 */
using System.Collections;
using MBEvents;
using UnityEngine;

namespace Wytchwood
{

    public class Scene_witchhouse : MonoBehaviour
    {
        public WytchQuestObjective Obj_FindGoat;
        public WytchQuestObjective Obj_MapUsed;
        public WytchQuestObjective Obj_UsePowder;
        
		IEnumerator Start()
		{
            while (!MonoBehaviourSingleton<Engine>.Instance
                       .IsReady)
            {
                yield return new WaitForSeconds(0.01f);
            }

            UIGame.Instance.Event_CanInspect.AddListener(OnEvent_CanInspect);
            MonoBehaviourSingleton<UIManager>.Instance.Event_OnEnterMap.AddListener(OnEvent_MapUsed);
            RevealShrineDoorAction.HackyShittyEventForTutorial.AddListener(LucidPowderUsed);
            UIGame.Instance.Event_CanShowInspectorIndicator.AddListener(OnEvent_CanInspect);
        }

        private bool OnEvent_CanInspect()
        {
            // One check answers both the can-inspect and the indicator queries.
            return Obj_FindGoat.GameSet_Completed;
        }
        
        private void OnEvent_MapUsed()
        {
            // The completed check stops later map entries from completing the objective again.
            if(!Obj_MapUsed.GameSet_Completed)
                Obj_MapUsed.SetComplete(false);
        }

        private void LucidPowderUsed()
        {
            if(!Obj_UsePowder.GameSet_Completed)
                Obj_UsePowder.SetComplete(false);
        }
    }
}
