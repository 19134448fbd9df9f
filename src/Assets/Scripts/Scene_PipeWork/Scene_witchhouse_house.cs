/*
 * Gates the house tutorial's UI on objective progress once the Engine reports IsInitialized.
 * UIGame asks the Can* handlers whether to show the health bar, item bar, spell book, book and
 * inspection, and each handler answers with one objective's completed flag. Completing the spell
 * book, belt or health potion objective calls RefreshShown, so UIGame asks again. Focusing the
 * crafting UI completes Obj_OpenSpellBook.
 */
using System.Collections;
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class Scene_witchhouse_house : MonoBehaviour
    {
        public WytchQuestObjective Obj_FindSpellBook;
        public WytchQuestObjective Obj_OpenSpellBook;
        public WytchQuestObjective Obj_CloseSpellBook;
        public WytchQuestObjective Obj_CraftBelt;
        public WytchQuestObjective Obj_UseHealthPotion;
        public WytchQuestObjective Obj_GoOutside;
        public WytchQuestObjective Obj_FindGoat;

		IEnumerator Start()
		{
            // Waits on IsInitialized, whereas the other scene scripts wait on IsReady.
            while(!MonoBehaviourSingleton<Engine>.Instance.IsInitialized)
            {
                yield return new WaitForSeconds(0.01f);
            }

            UIGame.Instance.Event_CanShowHealthBar.AddListener(CanShowHealthBar);
            UIGame.Instance.Event_CanShowItemBar.AddListener(CanShowItemBar);
            UIGame.Instance.Event_CanShowSpellBook.AddListener(CanShowSpellbook);
            UIGame.Instance.Event_CanShowBook.AddListener(CanShowBook);

            // Only these three completions trigger a UI refresh here.
            Obj_FindSpellBook.Event_OnComplete.AddListener(RefreshGameUI);
            Obj_CraftBelt.Event_OnComplete.AddListener(RefreshGameUI);
            Obj_UseHealthPotion.Event_OnComplete.AddListener(RefreshGameUI);
            
            UICraftingNew.Instance.Event_OnGainFocus.AddListener(OnEvent_CraftUIUsed);

            UIGame.Instance.Event_CanInspect.AddListener(OnEvent_CanInspect);
        }

        private bool OnEvent_CanInspect()
        {
            return Obj_FindGoat.GameSet_Completed;
        }

        private void RefreshGameUI()
        {
            UIGame.Instance.RefreshShown();
        }

        private bool CanShowHealthBar()
        {
            return Obj_UseHealthPotion.GameSet_Completed;
        }

        private bool CanShowItemBar()
        {
            return Obj_CraftBelt.GameSet_Completed;
        }

        private bool CanShowSpellbook()
        {
            return Obj_FindSpellBook.GameSet_Completed;
        }

        private bool CanShowBook()
        {
            return Obj_GoOutside.GameSet_Completed;
        }

        private void OnEvent_CraftUIUsed()
        {
            // Completes only on the first crafting-UI focus.
            if(!Obj_OpenSpellBook.GameSet_Completed)
                Obj_OpenSpellBook.SetComplete(false);
        }
    }
}
