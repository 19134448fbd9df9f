/*
 * Quest objective asset that holds authoring data (text, completion criteria, links to other
 * objectives, events) and runtime state. Load attaches it to its quest and parent and clears the
 * state. SetComplete runs the completion events and marks the objective done. Outside save
 * restores it also notifies the UI and listeners, completes the parent once all of its
 * sub-objectives are done, and asks the engine to refresh the current objective. AddToCounter
 * completes it when the count reaches CounterTotal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using SubjectNerd.Utilities;

namespace Wytchwood
{
	[CreateAssetMenu(menuName = "Wytchwood/QuestObjective")]
	public class WytchQuestObjective : ScriptableObject
    {
		[Tooltip("Optional Custom Name")]
		[TextArea]
		public string DisplayName;
		[TextArea]
		public string UIDisplay;
		[TextArea]
		public string UIDisplay_NonEnglish;
		public bool HideItems;
		public int CounterTotal;

		[Header("HUD DIsplay Info")]
		public bool unsequenced;
		public bool finalObjectiveInSequence;
		[Reorderable]
		[FormerlySerializedAs("HideUntilDoneObjectives")]
		public List<WytchQuestObjective> ParentObjectives;

		[Reorderable] public List<WytchQuestObjective> ChildObjectives;

		[Header("Completion Criteria")]
		[FormerlySerializedAs("CompleteOnItems")]
		public List<InventoryItem> CompleteOnAllItemsObtained;
		public List<InventoryItem> CompleteOnAnyItemObtained;
		public List<InventoryItem> CompleteOnAnyItemUsed;
		public string RestrictedItemUseLocation;
		public List<Recipe> CompleteOnLearningRecipes;
		public List<Entity> CompleteOnInspectingEntities;
		[SerializeField] public Progression progression;

		public MBEvents.MBEvent OnStart { get; } = new MBEvents.MBEvent();
		public MBEvents.MBEvent Event_OnComplete { get; } = new MBEvents.MBEvent();
		public List<WytchEvent> OnCompleteEvents;

		[Reorderable] public List<WytchQuestObjective> SubObjectives;

		public Narrationline OnStartNarration;
		public Narrationline OnCompleteLine;

		public int GameSet_Counter { get; private set; }

		public bool GameSet_Completed { get; private set; }

		public WytchQuest FromQuest { get; private set; }
		public WytchQuestObjective ParentObj { get; private set; }
		public WytchQuestObjective PrevObj { get; set; }
		public WytchQuestObjective NextObj { get; set; }

		public void ResetGameState()
		{
			GameSet_Completed = false;
			GameSet_Counter = 0;
		}

		/// <summary>
		/// Uses UIDisplay when it has visible text, or its translation keyed by the asset name plus
		/// "UI" outside English; otherwise falls back to GetDisplayName.
		/// </summary>
		public string GetUIDisplay()
		{
			if (!string.IsNullOrWhiteSpace(UIDisplay))
			{
				string txt;

				if (WytchLocalize.IsNotEnglish() && WytchLocalize.TryGetTranslate(this.name + "UI", "Objective", out txt))
				{
					return txt;
				}

				return UIDisplay;
			}
			else
			{
				return GetDisplayName();
			}
		}

		public string GetDisplayName()
		{
			string txt;
			if (!string.IsNullOrWhiteSpace(DisplayName))
			{
				if (WytchLocalize.IsNotEnglish() && WytchLocalize.TryGetTranslate(this.name, "Objective", out txt))
				{
					return txt;
				}
				return DisplayName;
			}

			// With no custom name, only the part of the asset name after the first hyphen is
			// formatted; for "Q1-FindHerbs" that part is "FindHerbs".
			var baseName = this.name;
			if (this.name.Contains("-"))
			{
				baseName = this.name.Substring(this.name.IndexOf("-") + 1);
			}

			return StringE.VariableNameToDisplayString(baseName);
		}

		public void Load(WytchQuest fromQuest, WytchQuestObjective parentObj)
		{
			FromQuest = fromQuest;
			ParentObj = parentObj;

			ResetGameState();
		}

		public void SetCounter(int count)
        {
			GameSet_Counter = count;
		}

		public void SetComplete(bool FromSave = false)
		{
			if (this.FromQuest == null)
			{
				Debug.LogError("Objective is not in a quest! - " + this.name);
			}

			// Returns before any event runs or any state changes while the previous objective is
			// incomplete.
			if (PrevObj != null && !PrevObj.GameSet_Completed)
			{
				Debug.Log("Previous Objective not complete: " + PrevObj.name);
				return;
			}

			// Events run on every call, even when the objective is already complete; the saved
			// flag only limits the log to the first completion.
			var prevCompleted = GameSet_Completed;
			foreach (var ev in OnCompleteEvents)
			{
				ev.DoEvent(FromSave);
			}

			GameSet_Completed = true;
			// Save restores skip the UI, listeners and parent cascade.
			if (!FromSave)
			{
				UIGame.Instance.questInfoUpdate.MarkAsCompleted(this);
				Event_OnComplete.Run();

				if (prevCompleted == false)
				{
					Debug.Log("Complete Objective: " + this.name, this);
				}
			}

            if (FromQuest != Engine.Instance.CurrentQuest)
            {
				FromQuest.SetAdded(FromSave);
            }
            
			if (!FromSave)
			{
				if (ParentObj != null)
				{
					// this is a subobjective
					var allChildrenComplete = true;
					foreach (var subObj in ParentObj.SubObjectives)
					{
						if (!subObj.GameSet_Completed)
						{
							allChildrenComplete = false;
						}
					}

					// Completing the parent recurses, so the last sub-objective can complete a
					// chain of ancestors, each still subject to its own PrevObj check.
					if (allChildrenComplete)
					{
						ParentObj.SetComplete();
					}
				}

				Engine.Instance.UpdateCurrentObjective();
			}
		}

		public bool CanBeShown()
		{
			// returns false if any parents are not complete
			foreach (var parentObj in ParentObjectives)
			{
				if (!parentObj.GameSet_Completed)
				{
					return false;
				}
			}

			return true;
		}

		public void AddToCounter()
        {
			GameSet_Counter++;
			UIGame.Instance.questInfoUpdate.UpdateProgressionObjectives();
			// Because the test is >=, a CounterTotal of 3 completes on the third call, and every
			// later call completes it again.
			if (GameSet_Counter >= CounterTotal)
            {
				SetComplete();
            }
        }
	}
}
