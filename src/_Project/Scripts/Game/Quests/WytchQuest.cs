/*
 * A quest asset that holds display data, three objective lists and runtime added and completed
 * flags, each with an event that runs when its setter is called. GetDisplayName returns the custom
 * name, translated when not English, or a readable form of the asset name. SetAdded records the
 * quest name in the player's added list once. On a fresh add it can also make the quest current
 * and refresh the objective and quest-info UI. ValidateLists checks that both objective lists and
 * QuestCompletionSequence hold the same objectives, and logs and counts each mismatch.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using MBEvents;
using SubjectNerd.Utilities;

namespace Wytchwood
{
    [CreateAssetMenu(menuName = "Wytchwood/Quest")]
    public class WytchQuest : ScriptableObject
    {
        [Tooltip("Optional Custom Name")]
        public string DisplayName;

        public string AchievementDescription;
        public Sprite Icon;

        [Tooltip("If true, this quest will not display in places such as the Quest Info and Journal UI sections")]
        public bool HandleInBackground = false;

        public bool NoAddedUIEvent = false;
        public bool NoAchievement = false;

        [Reorderable, FormerlySerializedAs("Objectives")]
        public List<WytchQuestObjective> ObjectiveSequence;

        [Reorderable]
        public List<WytchQuestObjective> OtherObjectives; //Objectives that can get completed randomly

        [Reorderable]
        public List<WytchQuestObjective> QuestCompletionSequence;

        /// <summary>
        /// Private setters mean only SetAdded and SetCompleted set these true, and only
        /// ResetGameState clears them.
        /// </summary>
        public bool GameSet_Added { get; private set; }
        public bool GameSet_Completed { get; private set; }

        /// <summary>
        /// Each call to SetAdded or SetCompleted runs its event, even when the flag was already
        /// true.
        /// </summary>
        public MBEvent Event_QuestAdded { get; } = new MBEvent();

        public MBEvent Event_QuestCompleted { get; } = new MBEvent();

        public string GetDisplayName()
        {
            // A non-blank DisplayName wins. A translation under the "QuestName" category is tried
            // only for non-English, and the raw DisplayName is returned when none is found.
            if (string.IsNullOrWhiteSpace(DisplayName) == false)
            {
                string translate;
                if (WytchLocalize.IsNotEnglish())
                {
                    if (WytchLocalize.TryGetTranslate(DisplayName, "QuestName", out translate))
                    {
                        return translate;
                    }
                }

                return DisplayName;
            }

            // The asset-name fallback is never passed through translation.
            return StringE.VariableNameToDisplayString(name);
        }

        /// <summary>
        /// Clears only the two flags. The quest name stays in PlayerCharacter.Instance.AddedQuests.
        /// </summary>
        public void ResetGameState()
        {
            GameSet_Added = false;
            GameSet_Completed = false;
        }

        public void SetCompleted()
        {
            GameSet_Completed = true;
            // The flag is set before the event runs, so handlers see GameSet_Completed as true.
            Event_QuestCompleted.Run();
            Debug.Log("Complete Quest: " + name, this);
        }

        public void SetAdded(bool FromSave = false)
        {
            // The flag and event happen on every call. Everything below happens only the first
            // time this name enters AddedQuests.
            GameSet_Added = true;
            Event_QuestAdded.Run();
            // Membership is by asset name, so two quest assets with the same name count as one
            // entry.
            if(PlayerCharacter.Instance.AddedQuests.Contains(name) == false)
            {
                PlayerCharacter.Instance.AddedQuests.Add(name);

                // A load from save restores the list entry without logging, current-quest changes
                // or the added-quest UI sequence.
                if (FromSave == false)
                {
                    Debug.Log("Added Quest: " + name, this);

                    if (HandleInBackground == false)
                    {
                        // The swap indicator is only set when another quest was already current.
                        if (Engine.Instance.CurrentQuest != null)
                        {
                            UIGame.Instance.questInfoUpdate.SetSwapped();
                        }
                        Engine.Instance.CurrentQuest = this;
                        Engine.Instance.UpdateCurrentObjective(false);
                        UIGame.Instance.UpdateObjectiveUI(false);
                    }
                    
                    // This sits outside the HandleInBackground check, so background quests also
                    // start the added sequence.
                    UIGame.Instance.questInfoUpdate.InitializeQuestAddedSequence(this);
                }
            }

        }

        /// <summary>
        /// Returns the number of mismatches found, and 0 means the lists agree.
        /// </summary>
        public int ValidateLists()
        {
            int i = 0;

            List<WytchQuestObjective> ObjectiveSequenceList = new List<WytchQuestObjective>();
            List<WytchQuestObjective> OtherObjectivesList = new List<WytchQuestObjective>();

            // Extract Subobjectives from ObjectiveSequence
            foreach (var o in ObjectiveSequence)
            {
                // Sub-objectives are flattened one level and placed before their parent. For
                // example, A with subs a1 and a2 yields a1, a2, A, so all three must appear in
                // QuestCompletionSequence.
                foreach (var s in o.SubObjectives)
                {
                    ObjectiveSequenceList.Add(s);
                }
                ObjectiveSequenceList.Add(o);
            }

            // Extract Subobjectives from OtherObjectives
            foreach (var o in OtherObjectives)
            {
                foreach (var s in o.SubObjectives)
                {
                    OtherObjectivesList.Add(s);
                }
                OtherObjectivesList.Add(o);
            }

            // Validate all Objects in ObjectiveSequence against QuestCompletionSequence
            foreach (var o in ObjectiveSequenceList)
            {
                // Each occurrence is checked on its own. An objective missing from
                // QuestCompletionSequence that sits in both source lists is counted twice, once in
                // each loop.
                if(QuestCompletionSequence.Contains(o) == false)
                {
                    Debug.LogError("QuestCompletionSequence missing " + o.name + " from ObjectiveSequence", o);
                    i++;
                }
            }

            // Validate all Objects in OtherObjectives against QuestCompletionSequence
            foreach (var o in OtherObjectivesList)
            {
                if (QuestCompletionSequence.Contains(o) == false)
                {
                    Debug.LogError("QuestCompletionSequence missing " + o.name + " from OtherObjectives", o);
                    i++;
                }
            }

            // Validate all Objects in Quest against ObjectiveSequence and OtherObjectives
            foreach (var o in QuestCompletionSequence)
            {
                // In this reverse check, an entry passes if it is in either flattened list.
                if(ObjectiveSequenceList.Contains(o) == false && OtherObjectivesList.Contains(o) == false)
                {
                    Debug.LogError(o.name + " from QuestCompletedSequence missing from both ObjectiveSequence and OtherObjectives", o);
                    i++;
                }
            }

            if(i == 0)
            {
                Debug.Log("There were no errors. QuestCompletionSequence is validated");
            }
            else
            {
                Debug.LogWarning("There were " + i + " objectives that could not be validated.");
            }

            return i;
        }
    }
}
