/*
 * Drives the quest tracker HUD. It shows a title card when a quest is added, a stacked list of the
 * tracked main objective and its visible sub-objectives, and animated check-off, replacement and
 * quest-complete effects. Entry points such as InitializeHUD, SetSwapped,
 * InitializeQuestAddedSequence and MarkAsCompleted mostly raise flags or queue completed
 * objectives. Update then waits until gameplay has had focus for a buffer period and runs one
 * pending action. OrganizeHUDSequence walks the objective tree into displayList, and
 * SetupDisplayObjectives lays pooled HUDObjective views out in that order. Completions flow
 * through UpdateCompletedObjectives, whose DOTween callbacks reenter it until nothing is left to
 * process.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using MBEvents;
using UnityEngine;
using DG.Tweening;
using Wytchwood;
using TMPro;
using UnityEngine.UI;


public class QuestInfoUpdateV2 : MonoBehaviour 
{

	public QuestInfoTrackerSettings settings;
	
	[Space]
	public WytchQuestObjective currentTrackedMainObjective;
	public WytchQuestObjective untrackedTrackedQuest;
	
	[Space]
	public HUDObjectiveInfo mainObjectiveSource;

	[Space]
	
	public CanvasGroup mainCanvasGroup;
	[Space]
	public RectTransform objectivesPanel;
	public CanvasGroup objectivesPanelAlphaGroup;
	
	[Space]
	public RectTransform HUDObjectiveContainerPanel;
	public CanvasGroup HUDObjectiveContainerPanelAlphaGroup;
	
	[Space]
	public RectTransform questRect;
	public TextMeshProUGUI questName;

	[Space]
	public HUDObjective mainObjective;
	
	/// <summary>
	/// Views currently in use, kept in the same order as displayList, so subObjectives[i] shows
	/// displayList[i]; index-based removal relies on this.
	/// </summary>
	public List<HUDObjective> subObjectives;
	/// <summary>
	/// Idle views. Every placement takes emptyPool[0], so the pool must hold at least as many views
	/// as there are entries to show.
	/// </summary>
	public List<HUDObjective> emptyPool;
	/// <summary>
	/// The full set of views that FullReset rebuilds subObjectives from.
	/// </summary>
	public List<HUDObjective> allHUDObjectives;

	[Header("New Quest")]
	public RectTransform newQuestPanel;
	public CanvasGroup newQuestPanelAlphaGroup;
	[Space]
	public TextMeshProUGUI newQuestTitle;
	[Space]
	public CanvasGroup newQuestOverlay;

	public RectTransform newQuestAddedRect;
	public RectTransform newQuestTitleRect;
	public RectTransform newQuestPromptRect;

	public CanvasGroup newQuestAddedCanvasGroup;
	public CanvasGroup newQuestTitleCanvasGroup;
	public CanvasGroup newQuestPromptCanvasGroup;

	public Image newQuestAddeFlourishLeft;
	public Image newQuestAddeFlourishRight;

	bool newQuestReady;
	WytchQuest questBeingAdded;

	[Header("Quest Complete")]
	public RectTransform questCompletePanel;
	public CanvasGroup questCompletePanelAlphaGroup;
	public RectTransform questCompleteContentPanel;
	[Space]
	public TextMeshProUGUI questCompleteTitle;
	[Space]
	public CanvasGroup questCompleteOverlay;

	/// <summary>
	/// When this objective is completed, the new-quest card waits for the interaction timer before
	/// closing; otherwise it closes as soon as the intro ends.
	/// </summary>
	public WytchQuestObjective Obj_MapUsed;

	/// <summary>
	/// Every info built while walking the tree. An objective reached through several parents
	/// appears once per visit.
	/// </summary>
	public List<HUDObjectiveInfo> objectiveInfoSequence = new List<HUDObjectiveInfo>();
	public List<HUDObjectiveInfo> displayList = new List<HUDObjectiveInfo>(); //This is the list of visible objectives, other than the main.
	/// <summary>
	/// Objectives reported as completed but not yet reflected on the HUD.
	/// </summary>
	public List<WytchQuestObjective> readyToComplete = new List<WytchQuestObjective>();
	/// <summary>
	/// Infos that AnimateHUDObjectivesAdd appends to the end of the list.
	/// </summary>
	List<HUDObjectiveInfo> itemsToBeAdded = new List<HUDObjectiveInfo>();
	List<HUDObjectiveInfo> itemsToBeInserted;
	Sequence introSequence, outroSequence;
	/// <summary>
	/// The buffer counts unscaled time toward GamepleyBufferDuration. The interaction counter
	/// counts scaled time toward InteractTimerDuration.
	/// </summary>
	float currentTimeForBuffer, currentTimeToInteract;
	
	bool newQuestInteractTimerActive;

	public bool NewQuestInteractTimerActive
	{
		get { return newQuestInteractTimerActive;}
	}

	/// <summary>
	/// Pending-work flags polled by Update. While newQuestAnimation is set, all buffered HUD work
	/// is held back.
	/// </summary>
	bool initialized, needToInitialize, needToDisplayObjectives, needToCheck, questSwapped, checkProgress, newQuestAnimation;

	int indexOfHUDToBeRemoved;

	/// <summary>
	/// Pending replacements in FIFO order. Each removal tween dequeues one when it completes; all
	/// removal tweens share one duration, so they finish in the order they were queued.
	/// </summary>
	Queue<ReplaceObjectives> replaceQueue;

	private void Awake()
	{
		// Created here, before any completion can enqueue into it.
		replaceQueue = new Queue<ReplaceObjectives>();

		HUDObjectiveContainerPanelAlphaGroup.alpha = 0;
		newQuestAddedRect.GetComponentInChildren<TextMeshProUGUI>().text = WytchLocalize.TranslateAndAddToTerms(settings.QuestAddedText, "UI", null);
	}

	public void FullReset()
	{
		initialized = false;
		needToInitialize = false;
		needToDisplayObjectives = false;
		needToCheck = false;
		questSwapped = false;
		checkProgress = false;
		newQuestAnimation = false;

		currentTrackedMainObjective = null;
		untrackedTrackedQuest = null;
		mainObjectiveSource = null;

		objectiveInfoSequence.Clear();
		displayList.Clear();
		readyToComplete.Clear();

		emptyPool.Clear();
		subObjectives.Clear();
		// Views are named with a 1-based index, so the first view becomes "(1)".
		int index = 1;
		foreach (HUDObjective obj in allHUDObjectives)
		{
			obj.ResetValues();
			obj.gameObject.name = WytchLocalize.TranslateAndAddToTerms("Sub Objective", "UI", null) + "(" + index + ")";	
			obj.gameObject.SetActive(true);
			// Every view goes into subObjectives, not emptyPool. The next SetupDisplayObjectives
			// moves them all into the pool before picking.
			subObjectives.Add(obj);
			index++; 
			obj.rectTransform.anchoredPosition = Vector2.zero;
		}	

		mainObjective.name = WytchLocalize.TranslateAndAddToTerms("Main Objective", "UI", null);
		mainObjective.ResetValues();
		HUDObjectiveContainerPanelAlphaGroup.alpha = 0;
		questName.text = "";
	}

	public void SetSwapped()
	{
		Debug.Log("Swapping tracked quest.");
		questSwapped = true;
	}

	/// <summary>
	/// Quests flagged HandleInBackground never get the title card. Others are only marked; Update
	/// starts the card after the buffer.
	/// </summary>
	public void InitializeQuestAddedSequence(WytchQuest quest)
	{
		if(!quest.HandleInBackground)
		{
			questBeingAdded = quest;
			newQuestReady = true;
		}
	}

	public WytchQuest GetQuestBeingAdded()
	{
		return questBeingAdded;
	}
	
	void StartQuestAddedSequence()
	{
		newQuestReady = false;
		string questName = questBeingAdded.GetDisplayName();
		newQuestTitle.text = (questName);
		NewQuestAnimationIntro();
	}

	/// <summary>
	/// Sets newQuestAnimation, which freezes Update's buffer until EndQuestAdded clears it. The
	/// music deadline is pushed four seconds past the current real time.
	/// </summary>
	void NewQuestAnimationIntro()
	{
		WytchAudio.Instance.DisableMusicForTime = Time.realtimeSinceStartup + 4f;
		newQuestAnimation = true;

		newQuestPanel.gameObject.SetActive(true);

		LayoutRebuilder.ForceRebuildLayoutImmediate(newQuestAddedRect);
		LayoutRebuilder.ForceRebuildLayoutImmediate(newQuestTitleRect);


		newQuestPanelAlphaGroup.alpha = 1;
		newQuestAddedCanvasGroup.alpha = 0;
		newQuestTitleCanvasGroup.alpha = 0;
		newQuestPromptCanvasGroup.alpha = 0;

		newQuestPanel.localScale = Vector2.one;

		newQuestAddeFlourishLeft.fillAmount = 0;
		newQuestAddeFlourishRight.fillAmount = 0;

		// Start positions for the slide-ins: the label goes from y 80 to 100, the title from -50
		// to 25 and the prompt from -130 to -75.
		newQuestAddedRect.anchoredPosition = (Vector2.up * 80);
		newQuestTitleRect.anchoredPosition = (Vector3.up * -50);
		newQuestPromptRect.anchoredPosition = (Vector3.up * -130);

		newQuestOverlay.alpha = 0;

		introSequence = DOTween.Sequence();
		introSequence.Append(newQuestOverlay.DOFade(1f, 0.25f));
		introSequence.Append(newQuestAddedRect.DOAnchorPosY(100, 0.75f));
		introSequence.Join(newQuestAddedCanvasGroup.DOFade(1f, 0.5f));
		// The overlay takes 0.25 s and the label move takes 0.75 s, so the label finishes at 1.0
		// s. Both flourish fills start at 1.125 s and end at 2.125 s. Because Insert extends the
		// sequence, the title step appended next starts after them.
		introSequence.Insert(1.125f, newQuestAddeFlourishLeft.DOFillAmount(1, 1));
		introSequence.Insert(1.125f, newQuestAddeFlourishRight.DOFillAmount(1, 1));

		introSequence.Append(newQuestTitleRect.DOAnchorPosY(25, 0.75f));
		introSequence.Join(newQuestTitleCanvasGroup.DOFade(1f, 0.25f));
		introSequence.AppendInterval(settings.NewQuestIntroDuration * 0.12f);




		// Append returns the sequence itself, so OnComplete here fires when the whole intro ends.
		// It starts the interaction timer, and Update later calls the outro.
		if (Obj_MapUsed.GameSet_Completed)
		{
			introSequence.Append(newQuestPromptCanvasGroup.DOFade(1f, settings.NewQuestIntroDuration * 0.07f)).OnComplete(StartNewQuestInteractTime);
			introSequence.Join(newQuestPromptRect.DOAnchorPosY(-75, settings.NewQuestIntroDuration * 0.07f));

			introSequence.Play();
		}
		else
		{
			// Without the prompt, the outro follows the intro directly.
			introSequence.Play().OnComplete(NewQuestAnimationOutro);
		}

		WytchAudio.PostEvent("Play_sfx_ui_questStart", gameObject);
	}

	void StartNewQuestInteractTime()
	{
		newQuestInteractTimerActive = true;
	}

	void EndNewQuestInteractTime()
	{
		newQuestInteractTimerActive = false;
	}

	/// <summary>
	/// The timer stops when the outro begins, and the tracker list fades back in after the card
	/// fades out. Total time is 1.4 s.
	/// </summary>
	void NewQuestAnimationOutro()
	{
		outroSequence = DOTween.Sequence();

		outroSequence.Append(newQuestPanelAlphaGroup.DOFade(0f, 0.7f)).OnStart(EndNewQuestInteractTime);
		outroSequence.Append(objectivesPanelAlphaGroup.DOFade(1, 0.7f));
		outroSequence.Play().OnComplete(EndQuestAdded);
	}

	/// <summary>
	/// Snaps everything to its final state, so it also works as an immediate finish. It then asks
	/// for a completion check of the tracked objective.
	/// </summary>
	public void EndQuestAdded()
	{
		introSequence.Kill();
		outroSequence.Kill();

		newQuestPanelAlphaGroup.alpha = 0;
		objectivesPanelAlphaGroup.alpha = 1;

		newQuestAnimation = false;

		newQuestPanel.gameObject.SetActive(false);

		InitializeCurrentTrackedObjective(Engine.Instance.CurrentObjective);
	}

	/// <summary>
	/// Only requests a check once InitializeHUD has set initialized; before that it does nothing.
	/// </summary>
	public void InitializeCurrentTrackedObjective(WytchQuestObjective mainObj)
	{
		if(initialized)
		{
			needToCheck = true;
			return;
		}
	}

	/// <summary>
	/// Takes the first non-null objective only. While another objective is tracked, a different one
	/// is ignored here and must come through a swap or SetCurrentObjective.
	/// </summary>
	public void InitializeHUD(WytchQuestObjective mainObj)
	{
		if(initialized && currentTrackedMainObjective == mainObj)
		{
			return;
		}

		if(mainObj != null && currentTrackedMainObjective == null)
		{
			initialized = true;
			currentTrackedMainObjective = mainObj;
			needToCheck = true;
			needToInitialize = true;
		}
	}


	
	/// <summary>
	/// When the engine has no current objective, tracking is cleared and the existing views are
	/// left as they are. Otherwise the tree is rebuilt and display is deferred to Update.
	/// </summary>
	public void SetCurrentObjective()
	{
		if(Engine.Instance.CurrentObjective == null)
		{
			currentTrackedMainObjective = null;
		}
		else
		{
			OrganizeHUDSequence(Engine.Instance.CurrentObjective);
			needToDisplayObjectives = true;
		}
	}

	/// <summary>
	/// Resets every view and clears both info lists before rebuilding, so no stale entry survives a
	/// change of main objective.
	/// </summary>
	public void OrganizeHUDSequence(WytchQuestObjective mainObj, WytchQuestObjective parent = null)
	{
		currentTrackedMainObjective = mainObj;

		HUDObjectiveInfo mainObjSource = new HUDObjectiveInfo(mainObj);
		questName.text = mainObj.FromQuest.GetDisplayName();
		mainObjectiveSource = mainObjSource;

		objectiveInfoSequence.Clear();
		displayList.Clear();

		// Kills any tween whose target or id is this component's transform.
		DOTween.Kill(transform);
		
		foreach (HUDObjective obj in subObjectives)
		{
			obj.ResetValues();
		}
		foreach (HUDObjective obj in emptyPool)
		{
			obj.ResetValues();
		}
		// The first layer holds sub-objectives whose parents are all unsequenced, including those
		// with no parents. Objectives behind a sequenced parent are reached through recursion
		// instead.
		List<WytchQuestObjective> firstLayer = new List<WytchQuestObjective>();
		foreach (WytchQuestObjective obj in mainObj.SubObjectives)
		{
			bool shouldAdd = true;
			foreach (WytchQuestObjective parentObj in obj.ParentObjectives)
			{
				if (!parentObj.unsequenced)
				{
					shouldAdd = false;
					break;
				}
			}
			if (shouldAdd)
			{
				firstLayer.Add(obj);
			}
		}
		foreach (WytchQuestObjective reference in firstLayer)
		{
			RecursiveCreateSequence(reference);
		}
	}

	/// <summary>
	/// Removes the main objective and its direct sub-objectives from the pending list. Both
	/// animations end in SetCurrentObjective, which moves to whatever objective the engine now
	/// reports.
	/// </summary>
	public void MainObjectiveCompleted()
	{
		readyToComplete.Remove(currentTrackedMainObjective);
		foreach (WytchQuestObjective obj in currentTrackedMainObjective.SubObjectives)
		{
			readyToComplete.Remove(obj);
		}
		if (currentTrackedMainObjective.finalObjectiveInSequence)
		{
			AnimateFinalObjectiveInSequence(currentTrackedMainObjective.FromQuest.GetDisplayName());
		}
		else
		{
			AnimateCompletedMainObjective();
		}
	}

	/// <summary>
	/// Animation: check mark, then slider fill over half of AnimateUpdateDuration, then fade out
	/// and slide to x 50 over the other half. With a duration of 1, that is 0.5 s plus 0.5 s.
	/// </summary>
	void AnimateCompletedMainObjective()
	{
		Sequence sequence = DOTween.Sequence();
		mainObjective.checkMark.enabled = true;
		sequence.Append(mainObjective.animationSlider.DOValue(1f, settings.AnimateUpdateDuration / 2f));
		sequence.Append(HUDObjectiveContainerPanelAlphaGroup.DOFade(0, settings.AnimateUpdateDuration / 2f));
		sequence.Join(HUDObjectiveContainerPanel.DOAnchorPosX(50, settings.AnimateUpdateDuration / 2f));
		sequence.OnComplete(SetCurrentObjective);
		sequence.Play();
		WytchAudio.PostEvent("Play_sfx_ui_objectiveComplete", gameObject);
	}

	/// <summary>
	/// Plays the check-off, then overlay fade (1 s), panel fade-in with 1.05 scale (1 s), a 2.5 s
	/// hold and a 2 s fade-out. With AnimateUpdateDuration d, the total is d + 6.5 s.
	/// </summary>
	void AnimateFinalObjectiveInSequence(string questName)
	{
		WytchAudio.Instance.DisableMusicForTime = Time.realtimeSinceStartup + 4f;
		Sequence sequence = DOTween.Sequence();

		questCompletePanel.gameObject.SetActive(true);
		questCompletePanelAlphaGroup.alpha = 0;
		questCompleteTitle.text = (questName);

		mainObjective.checkMark.enabled = true;
		sequence.Append(mainObjective.animationSlider.DOValue(1f, settings.AnimateUpdateDuration / 2f));
		sequence.Append(HUDObjectiveContainerPanelAlphaGroup.DOFade(0, settings.AnimateUpdateDuration / 2f));
		sequence.Join(HUDObjectiveContainerPanel.DOAnchorPosX(50, settings.AnimateUpdateDuration / 2f));
		
		sequence.Append(questCompleteOverlay.DOFade(1f, 1f));

		sequence.Append(questCompletePanelAlphaGroup.DOFade(1, 1f));
		sequence.Join(questCompleteContentPanel.DOScale(1.05f, 1f));
		sequence.AppendInterval(2.5f);
		
		// The callback is attached to the sequence, not the last tween. It puts the panel back to
		// its hidden state, snaps the overlay to 0 and restores the placeholder title before
		// refreshing.
		sequence.Append(questCompletePanelAlphaGroup.DOFade(0, 2f)).OnComplete(() => 
		{
			questCompletePanel.gameObject.SetActive(false);
			questCompleteContentPanel.localScale = Vector3.one;
			questCompletePanelAlphaGroup.alpha = 0;
			questCompleteOverlay.alpha = 0;
			questCompleteTitle.text = ("Quest Name");
			
			SetCurrentObjective();
		});

		sequence.Play();
		WytchAudio.PostEvent("Play_sfx_ui_questComplete", gameObject);
	}


	/// <summary>
	/// Clears the flag first so Update does not start a second swap while the fade-out runs.
	/// </summary>
	public void MainObjectiveSwapped()
	{
		questSwapped = false;
		Sequence sequence = DOTween.Sequence();
		sequence.Append(HUDObjectiveContainerPanelAlphaGroup.DOFade(0, settings.FadeInDuration));
		sequence.Join(HUDObjectiveContainerPanel.DOAnchorPosX(50, settings.FadeInDuration));
		sequence.OnComplete(SetCurrentObjective);
		sequence.Play();
	}

	/// <summary>
	/// Depth-first walk that records each visit. A child marked unsequenced stops the descent on
	/// that branch.
	/// </summary>
	public void RecursiveCreateSequence(WytchQuestObjective obj)
	{
		HUDObjectiveInfo infoSource = new HUDObjectiveInfo(obj);

		objectiveInfoSequence.Add(infoSource);
		// An objective is listed only if it can be shown, is not completed, and has no entry with
		// the same objective yet. Because eligibility does not change during one walk, the listed
		// instance is always the first one recorded in objectiveInfoSequence for that objective.
		if (infoSource.thisObj.CanBeShown() && (!infoSource.thisObj.GameSet_Completed) && (!displayList.Contains(infoSource)))
		{
			bool shouldAdd = true;
			for (int i = 0; i < displayList.Count; i++)
			{
				if (displayList[i].thisObj == obj)
				{
					shouldAdd = false;
				}
			}
			if (shouldAdd)
			{
				displayList.Add(infoSource);
			}
			else
			{
				Debug.Log("Display list already contains objective " + obj.name + ", skipping over it.");
			}
		}
		foreach (WytchQuestObjective sub in infoSource.childObjs)
		{
			if(!sub.unsequenced)
				RecursiveCreateSequence(sub);
		}
		
	}
	
	/// <summary>
	/// Views are stacked downward. The first sub-objective starts below the quest header, four
	/// paddings and the main view. Example: header 40, padding 5, main 30 places it at -90; a
	/// 30-tall view pushes the next one to -125.
	/// </summary>
	public void SetupDisplayObjectives()
	{
		float currentPosition = 0;
		
		mainObjective.ResetValues();
		mainObjective.SetValues(mainObjectiveSource);
		
		currentPosition -= questRect.sizeDelta.y;
		currentPosition -= Engine.Instance.QuestInfoTrackerSettings.Padding * 4;
		currentPosition -= mainObjective.rectTransform.sizeDelta.y;

		// Returns all views to the pool so the loop can refill subObjectives in displayList order.
		foreach (HUDObjective obj in subObjectives)
		{
			obj.ResetValues();
			emptyPool.Add(obj);
		}
		subObjectives.Clear();

		for (int i = 0; i < displayList.Count; i++)
		{
			HUDObjective objective = emptyPool[0];
			subObjectives.Add(objective);
			emptyPool.Remove(objective);
			objective.SetValues(displayList[i]);
			
			Vector2 anchor = new Vector2(0, currentPosition);
			
			objective.rectTransform.anchoredPosition = anchor;
			
			currentPosition -= objective.rectTransform.sizeDelta.y;
			currentPosition -= Engine.Instance.QuestInfoTrackerSettings.Padding;
			
			Debug.Log("Adding subobjective to display: " + displayList[i].thisObj.name);
		}

		Sequence sequence = DOTween.Sequence();

		HUDObjectiveContainerPanelAlphaGroup.alpha = 0;
		// The panel shifts right by 50 from where it is, then eases to x -25 while fading in.
		HUDObjectiveContainerPanel.anchoredPosition += Vector2.right * 50;

		sequence.Append(HUDObjectiveContainerPanelAlphaGroup.DOFade(1f, settings.FadeInDuration));
		sequence.Join(HUDObjectiveContainerPanel.DOAnchorPosX(-25f, settings.FadeInDuration));
		sequence.Play();

		WytchAudio.PostEvent("Play_sfx_ui_newObjective", gameObject);
	}

	/// <summary>
	/// Objectives that are final in their quest but are not part of the current quest's sequence
	/// complete their quest immediately, with the quest-complete animation. All others wait for
	/// Update's check.
	/// </summary>
	public void MarkAsCompleted(WytchQuestObjective obj)
	{
		readyToComplete.Add(obj);

		if (obj.finalObjectiveInSequence && !Engine.Instance.CurrentQuest.ObjectiveSequence.Contains(obj))
		{
			AnimateFinalObjectiveInSequence(obj.FromQuest.GetDisplayName());
			obj.FromQuest.SetCompleted();
		}
	}

	/// <summary>
	/// The timer is clamped to InteractTimerDuration so the equality test is reached exactly, not
	/// overshot.
	/// </summary>
	public void Update() 
	{	
		if(newQuestInteractTimerActive)
		{
			currentTimeToInteract += Time.deltaTime;
			currentTimeToInteract = Mathf.Clamp(currentTimeToInteract, 0, settings.InteractTimerDuration);

			if(currentTimeToInteract == settings.InteractTimerDuration)
			{
				NewQuestAnimationOutro();
				currentTimeToInteract = 0f;
			}
		}
		else
		{
			currentTimeToInteract = 0f;
		}

		// Any non-gameplay focus, a running title card or queued engine events resets the buffer,
		// so actions only start after an uninterrupted stretch of play.
		if (UIManager.Instance.Focus != Focus.GAME || 
			newQuestAnimation ||
			Engine.Instance.DelayedEvents.Count  > 0)
		{
			currentTimeForBuffer = 0f;
			return;
		}
		if (!newQuestReady && !questSwapped && !needToCheck && !needToDisplayObjectives)
		{
			currentTimeForBuffer = 0f;
			return;
		}

		// Unscaled time keeps the buffer running even when the game's time scale is zero.
		currentTimeForBuffer += Time.unscaledDeltaTime;

		currentTimeForBuffer = Mathf.Clamp(currentTimeForBuffer, 0, settings.GamepleyBufferDuration);

		// At most one action runs per expired buffer, in priority order: show objectives,
		// new-quest card, swap, initialize, then completion and progress checks. A swap is skipped
		// while initialization is pending, and initialization clears the swap flag.
		if(currentTimeForBuffer >= settings.GamepleyBufferDuration)
		{
			if (currentTrackedMainObjective && needToDisplayObjectives && currentTrackedMainObjective.CanBeShown())
			{
				
				needToDisplayObjectives = false;
				SetupDisplayObjectives();
				currentTimeForBuffer = 0;
			}
			else
			{
				if(newQuestReady)
				{
					StartQuestAddedSequence();
					currentTimeForBuffer = 0;
				}
				else if (questSwapped && !needToInitialize)
				{
					MainObjectiveSwapped();
					currentTimeForBuffer = 0;
				}
				else if (needToCheck)
				{	
					if (needToInitialize)
					{
						SetCurrentObjective();
						currentTimeForBuffer = 0;
						needToInitialize = false;
						questSwapped = false;
					}
					else
					{
						UpdateCompletedObjectives();

						UpdateProgressionObjectives();

						needToCheck = false;
						currentTimeForBuffer = 0f;
					}
				}
			}
		}
		
	}

	/// <summary>
	/// Sets the flag when the objective has an entry in displayList; several matches set it the
	/// same way.
	/// </summary>
	public void PrepareProgressUpdate(WytchQuestObjective obj)
	{
		foreach (HUDObjectiveInfo info in displayList)
		{
			if (info.thisObj == obj)
			{
				checkProgress = true;
			}
		}
	}

	/// <summary>
	/// Refreshes only views that have a progress bar, including the main view.
	/// </summary>
	public void UpdateProgressionObjectives() 
	{
		if (mainObjective.hasProgressBar)
		{
			mainObjective.SetUpProgress();
		}
		foreach (HUDObjective subObjective in subObjectives)
		{
			if (subObjective.hasProgressBar)
			{
				subObjective.SetUpProgress();
			}
		}
	}

	/// <summary>
	/// The tracked main objective takes over the whole pass and returns. Unsequenced objectives
	/// queue their shown, unfinished dependants for appending. A sequenced objective that is
	/// displayed gets replaced by its children, and only one such replacement starts per pass.
	/// Entries that matched nothing stay pending for a later pass.
	/// </summary>
	void UpdateCompletedObjectives()
	{
		List<WytchQuestObjective> readyToRemove = new List<WytchQuestObjective>();
		
		foreach (WytchQuestObjective either in readyToComplete)
		{
			if (either == currentTrackedMainObjective)
			{
				MainObjectiveCompleted();
				return;
			}
			else
			{
				List<HUDObjectiveInfo> newItems = new List<HUDObjectiveInfo>();

				if (either.unsequenced)
				{
					foreach (HUDObjectiveInfo objInfo in objectiveInfoSequence)
					{
						if (objInfo.thisObj.ParentObjectives.Contains(either) && 
							objInfo.thisObj.CanBeShown() && 
							!itemsToBeAdded.Contains(objInfo) &&
							!objInfo.thisObj.GameSet_Completed)
						{
							itemsToBeAdded.Add(objInfo);
							readyToRemove.Add(either);
						}
					}
				}
				else
				{
					// The info comes from GetHUDObjectiveDisplay, the same instance placed in
					// displayList, so the index is its on-screen slot.
					int index = displayList.IndexOf(GetHUDObjectiveDisplay(either));

					{
						HUDObjectiveInfo toReplace = GetHUDObjectiveDisplay(either);
						if (displayList.Contains(toReplace))
						{
							foreach (WytchQuestObjective child in toReplace.childObjs)
							{
								HUDObjectiveInfo childInfo = GetHUDObjectiveDisplay(child);
								bool shouldAdd = true;
								// A child is added only when every parent is completed or is
								// pending completion.
								foreach (WytchQuestObjective parentObj in child.ParentObjectives)
								{
									if (parentObj.GameSet_Completed == false
									&& !readyToComplete.Contains(parentObj))
									{
										shouldAdd = false;
										break;
									}
								}
								
								if (shouldAdd)
								{
									if (!displayList.Contains(childInfo))
									{
										bool shouldActuallyAdd = true;
										// Skips children already promised to an earlier
										// replacement that has not finished animating.
										foreach (ReplaceObjectives replacement in replaceQueue)
										{
											if (replacement.newObjectiveInfos.Contains(childInfo))
											{
												shouldActuallyAdd = false;
											}
										}
										if(shouldActuallyAdd) 
											newItems.Add(childInfo);
									}
								}
							}
							RemoveCompletedHUDObjective(index, newItems, toReplace);
							readyToRemove.Add(either);
							// Stops after one replacement. Its completion callback calls this
							// method again for the next one.
							break;
						}
					}
				}
			}
		}
		if (readyToRemove.Count > 0)
		{
			foreach (WytchQuestObjective item in readyToRemove)
			{
				readyToComplete.Remove(item);
			}
			readyToRemove.Clear();
			AnimateHUDObjectivesAdd();
		}	
	}
	
	/// <summary>
	/// Queues the replacement with the slot index captured now. It then checks off and slides out
	/// the view at that index; the queued data is applied only when the tween ends.
	/// </summary>
	void RemoveCompletedHUDObjective(int index, List<HUDObjectiveInfo> itemsToInsert, HUDObjectiveInfo objectiveToReplace)
	{
		

		ReplaceObjectives replacement = new ReplaceObjectives();
		replacement.index = index;
		replacement.newObjectiveInfos = itemsToInsert;
		replacement.objectiveToReplace = objectiveToReplace;
		
		replaceQueue.Enqueue(replacement);

		Sequence sequence = DOTween.Sequence();
		HUDObjective objective = subObjectives[index];
		objective.checkMark.enabled = true;
		sequence.Append(objective.animationSlider.DOValue(1f, settings.AnimateUpdateDuration / 2f));
		sequence.Append(objective.rectTransform.DOAnchorPosX(50f, settings.AnimateUpdateDuration / 2f));
		sequence.Join(objective.canvasGroup.DOFade(0, settings.AnimateUpdateDuration / 2f));
		sequence.OnComplete(AnimateHUDObjectivesReplace);
		sequence.Play();
		
	}

	/// <summary>
	/// Example: with displayList [A, B, C] where B completes at index 1 with children D and E, the
	/// list becomes [A, D, E, C].
	/// </summary>
	void AnimateHUDObjectivesReplace()

	{
		ReplaceObjectives replacement = replaceQueue.Dequeue();

		// The view must be removed before displayList.Remove, because RemoveHUDObjective finds the
		// view's index through displayList.
		RemoveHUDObjective(replacement.objectiveToReplace);
		displayList.Remove(replacement.objectiveToReplace);

		int i = 0;
		foreach (HUDObjectiveInfo newObj in replacement.newObjectiveInfos)
		{
			displayList.Insert(replacement.index + i, newObj);
			InsertHUDObjective(newObj, replacement.index + i);
			i++;
		}
		
		
		// Relayout: new views start at x -50, transparent, and slide in 0.1 s apart. Existing
		// views tween straight to their new slots.
		float position = 0;

		position -= questRect.sizeDelta.y;
		position -= settings.Padding * 4;
		position -= mainObjective.rectTransform.sizeDelta.y;

		Sequence sequence = DOTween.Sequence();
		float delay = 0;
		foreach (HUDObjective objective in subObjectives)
		{
			if (replacement.newObjectiveInfos.Contains(objective.currentQuestReference))
			{
				objective.canvasGroup.alpha = 0;
				Vector2 anchor = new Vector2(-50f, position);
				objective.rectTransform.anchoredPosition = anchor;

				position -= objective.rectTransform.sizeDelta.y;
				position -= settings.Padding;

				sequence.Insert(delay, objective.rectTransform.DOAnchorPosX(0f, settings.AnimateUpdateDuration));
				sequence.Join(objective.canvasGroup.DOFade(1, settings.AnimateUpdateDuration));
				delay += 0.1f;
			}
			else
			{
				Vector2 anchor = new Vector2(0, position);
				sequence.Insert(0, objective.rectTransform.DOAnchorPos(anchor, settings.AnimateUpdateDuration));
				sequence.Join(objective.canvasGroup.DOFade(1, settings.AnimateUpdateDuration));
				position -= objective.rectTransform.sizeDelta.y;
				position -= settings.Padding;
			}
			
		}
		
		sequence.Play();
		
		// Reenters the completion check so the next pending objective is processed after this
		// replacement.
		UpdateCompletedObjectives();
	}
	
	/// <summary>
	/// Appends queued infos not yet displayed, relays out and animates the views the same way as a
	/// replacement, then rechecks completions.
	/// </summary>
	void AnimateHUDObjectivesAdd()
	{
		foreach (HUDObjectiveInfo newObj in itemsToBeAdded)
		{
			if (!displayList.Contains(newObj))
			{
				displayList.Add(newObj);
				AddHUDObjective(newObj);
			}
		}
		float position = 0;
		
		position -= questRect.sizeDelta.y;
		position -= settings.Padding * 4;
		position -= mainObjective.rectTransform.sizeDelta.y;

		Sequence sequence = DOTween.Sequence();
		float delay = 0;
		foreach (HUDObjective objective in subObjectives)
		{
			if (itemsToBeAdded.Contains(objective.currentQuestReference))
			{
				objective.canvasGroup.alpha = 0;
				Vector2 anchor = new Vector2(-50f, position);
				objective.rectTransform.anchoredPosition = anchor;

				position -= objective.rectTransform.sizeDelta.y;
				position -= settings.Padding;

				sequence.Insert(delay, objective.rectTransform.DOAnchorPosX(0f, settings.AnimateUpdateDuration));
				sequence.Join(objective.canvasGroup.DOFade(1, settings.AnimateUpdateDuration));
				delay += 0.1f;
			}
			else
			{
				Vector2 anchor = new Vector2(0, position);
				sequence.Insert(0, objective.rectTransform.DOAnchorPos(anchor, settings.AnimateUpdateDuration));
				sequence.Join(objective.canvasGroup.DOFade(1, settings.AnimateUpdateDuration));
				position -= objective.rectTransform.sizeDelta.y;
				position -= settings.Padding;
			}
		}
		
		sequence.Play();
		
		UpdateCompletedObjectives();

		// Cleared only after the nested check. A nested pass therefore still sees these items, but
		// displayList.Contains keeps them from being added twice.
		itemsToBeAdded.Clear();
	}
	
	/// <summary>
	/// Keeps subObjectives aligned with displayList. The sibling index is offset by two, placing
	/// the view after the panel's first two children.
	/// </summary>
	void InsertHUDObjective(HUDObjectiveInfo source, int index)
	{
        HUDObjective objective = emptyPool[0];
		emptyPool.Remove(objective);
        subObjectives.Insert(index, objective);
		objective.SetValues(source);
		objective.transform.SetSiblingIndex(2 + index);
    }
	
	void AddHUDObjective(HUDObjectiveInfo source)
	{
        HUDObjective objective = emptyPool[0];
		emptyPool.Remove(objective);
        subObjectives.Add(objective);
		objective.SetValues(source);
    }
	
	/// <summary>
	/// Returns the view to the pool, clears it and moves it to sibling index 20.
	/// </summary>
	void RemoveHUDObjective(int index)
	{
		HUDObjective objective = subObjectives[index];
		emptyPool.Add(objective);
        subObjectives.Remove(objective);
		objective.ResetValues();
		objective.transform.SetSiblingIndex(20);
    }
	
	void RemoveHUDObjective(HUDObjectiveInfo objective)
	{
		int index = displayList.IndexOf(objective);
		RemoveHUDObjective(index);
    }
	
	/// <summary>
	/// Returns the first recorded info for the objective, or null if the walk never reached it.
	/// </summary>
	HUDObjectiveInfo GetHUDObjectiveDisplay(WytchQuestObjective obj)
	{
		foreach (HUDObjectiveInfo info in objectiveInfoSequence)
		{
			if(obj == info.thisObj)
			{
				return info;
			}
		}
		return null;
	}
}
