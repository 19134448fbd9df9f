/*
 * Fires the behavior when a chosen quest objective is completed, or immediately if it already is.
 * OnEnable resolves the objective from its saved Guid through the engine. Initialize then either
 * triggers at once or subscribes to the objective's completion event, and Cleanup removes that
 * subscription if it exists. Nothing here undoes the trigger.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Wytchwood
{
    [Serializable]
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public class ObjectiveCompleteTrigger : BehaviorTrigger
    {
        /// <summary>
        /// Not serialized; it is restored from QuestObjectiveGuid in OnEnable.
        /// </summary>
        [JsonIgnore]
        public WytchQuestObjective QuestObjective;
        public string QuestObjectivePath;
        public string QuestObjectiveGuid;

        public override void Initialize(Behavior behavior)
        {
            base.Initialize(behavior);

            if (QuestObjective != null)
            {               
                // An objective that is already completed triggers directly, and no listener is
                // added.
                if (QuestObjective.GameSet_Completed)                
                {
                    OnEvent_Trigger();
                }
                else
                {
                    QuestObjective.Event_OnComplete.AddListener(OnEvent_Trigger);
                }
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // The HasListener check covers the case where Initialize triggered directly without
            // subscribing.
            if (QuestObjective && QuestObjective.Event_OnComplete.HasListener(OnEvent_Trigger))
            {
                QuestObjective.Event_OnComplete.RemoveListener(OnEvent_Trigger);
            }
        }

        public override void OnEnable(Behavior behavior)
        {
            base.OnEnable(behavior);

            if (!string.IsNullOrEmpty(QuestObjectiveGuid))
            {
                QuestObjective = Engine.Instance.FindWytchQuestObjectiveByGuid(new Guid(QuestObjectiveGuid));
                if (QuestObjective == null)
                {
                    Debug.LogError("Could not find WytchQuestObjective by Guid. Click 'Populate Wytch Quest Objectives' in Engine prefab");
                }
            }

            // The warning appears only when a path is set and no objective was resolved.
            if (QuestObjective == null && !string.IsNullOrEmpty(QuestObjectivePath))
            {
                Debug.LogWarning("Could not find QuestObjective by Guid");
            }                
           
        }       

        protected override string GetHelpBoxText()
        {
            return "The behavior will be triggered when the Quest Objective is completed.";
        }
    }
}
