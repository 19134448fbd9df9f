/*
 * Drives the in-game quest journal, a book view with a quest list beside the objectives of the
 * selected quest. On gaining focus it rebuilds quest entries from the player's added quests, sorts
 * them into in-progress and completed lists and selects the tracked quest if there is one.
 * Selecting a quest refills the objective pane from a pool of reusable objective slots. UIManager
 * input events move a selection index within whichever pane currentJournalFocus names, and each
 * selection change tweens that pane's list so the highlighted row stays inside a view-lock
 * rectangle. Tracking a quest writes Engine.Instance.CurrentQuest and refreshes the game's
 * objective HUD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MBEvents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    public class UIJournal : UILayer
    {
        /// <summary>
        /// Set by the first instance to run Awake; a later instance leaves it unchanged and
        /// registers no listeners.
        /// </summary>
        public static UIJournal Instance { get; private set; }

        public UIBook UIBook;
        /// <summary>
        /// Decides which pane the up, down, confirm and cancel handlers act on; SetJournalFocus is
        /// the only place it changes.
        /// </summary>
        private JournalFocus currentJournalFocus;

        // Quest info
        [Header("Quest Info")]
        public RectTransform QuestListIndicator;
        /// <summary>
        /// Parent that SetQuestListView instantiates entries under before each entry is reparented
        /// to the in-progress or completed rect; the snap tween moves this container.
        /// </summary>
        public RectTransform QuestEntryListParent;
        public RectTransform InProgressQuestEntryListRect;
        public RectTransform CompletedQuestEntryListRect;
        /// <summary>
        /// Rectangle whose top and bottom edges bound where the selected quest entry may sit;
        /// SnapListContainerToViewLock scrolls QuestEntryListParent to keep the entry between them.
        /// </summary>
        public RectTransform questViewLock;
        public RectTransform QuestEntryTemplate;
        public RectTransform NoQuestTemplate;
        public ScrollRect QuestListScrollRect;
        public UIScrollbar ObjectiveScrollBar;
        public LayoutGroup QuestListLayoutGroup;
        /// <summary>
        /// Every entry built by the last SetQuestListView, in creation order; the navigation
        /// handlers use its Count as the number of selectable quests.
        /// </summary>
        private List<JournalQuestEntry> questEntries = new List<JournalQuestEntry>();
        private List<JournalQuestEntry> completedQuests = new List<JournalQuestEntry>();
        private List<JournalQuestEntry> inProgressQuests = new List<JournalQuestEntry>();
        /// <summary>
        /// Navigation order, in-progress entries first and then completed ones; questSelectionIndex
        /// indexes this list, not questEntries.
        /// </summary>
        private List<JournalQuestEntry> orderedQuests = new List<JournalQuestEntry>();

        /// <summary>
        /// Index into orderedQuests of the highlighted quest; up and down keep it between 0 and
        /// questEntries.Count - 1.
        /// </summary>
        private int questSelectionIndex;

        // Objective info
        [Header("Objective Info")]
        public RectTransform ObjectiveListIndicator;
        public RectTransform ObjectiveList;
        public TextMeshProUGUI QuestInfoTitle;
        public Image QuestInfoIcon;
        public RectTransform QuestInfoObjectiveTemplate;
        /// <summary>
        /// Parent the 20 pooled objective slots are created under in Awake.
        /// </summary>
        public RectTransform ObjectiveListContainer;
        /// <summary>
        /// Index into orderedObjectives of the highlighted objective; ClearObjectives sets it to -1
        /// and SetQuestInfoView sets it back to 0.
        /// </summary>
        private int objectiveSelectionIndex;
        /// <summary>
        /// Pool of reusable objective rows, filled with 20 in Awake and grown by one whenever
        /// SetQuestInfoView needs more; slots are reset and deactivated rather than destroyed.
        /// </summary>
        public List<JournalObjective> emptyJournalSlots;
        private List<JournalObjective> objectives = new List<JournalObjective>();
        private List<JournalObjective> inProgressObjectives = new List<JournalObjective>();
        private List<JournalObjective> completedJournalObjectives = new List<JournalObjective>();
        /// <summary>
        /// Objective navigation order, rebuilt by SetQuestInfoView from the children of the main
        /// rect followed by those of the completed rect, so index 0 is the current objective when
        /// one exists.
        /// </summary>
        private List<JournalObjective> orderedObjectives = new List<JournalObjective>();
        /// <summary>
        /// Rectangle bounding where the selected objective row may sit; used like questViewLock but
        /// for ObjectiveList.
        /// </summary>
        public RectTransform objectiveViewLock;
        public RectTransform MainObjectiveListRect;
        public RectTransform CompletedObjectiveListRect;
        public ToggleGroup questToggleGroup;
        private Dictionary<JournalQuestEntry, int> journalKey = new Dictionary<JournalQuestEntry, int>();
        

        private bool mainTabShown;
        private bool completedTabShown;
        private bool otherTabShown;
        private bool canHideCompletedTab;
        public bool isCurrentTabMain = false;
        public enum Tab
        {
            Completed,
            Main,
            Other
        }
        

        // items
        public RectTransform ItemList;
        public RectTransform CollectedItemTemplate;


        // ---------------------------------------
        private JournalQuestEntry currentQuestEntry;
        /// <summary>
        /// Entry showing the tracked mark; set while building the list when its quest is the
        /// engine's current quest and not completed, and changed by TrackHighlightedQuest.
        /// </summary>
        private JournalQuestEntry trackedQuestEntry;
        private JournalObjective currentJournalObjective;
        private bool setObjectiveIndicatorToIndex = false;
        private int[] frameCounter;
        /// <summary>
        /// Placeholder shown when no quest is in progress; kept so ClearQuestEntries can destroy
        /// it.
        /// </summary>
        private GameObject noQuestEntry;

        /// <summary>
        /// Raised from outside the journal to track the highlighted quest; the handler ignores it
        /// unless the journal is in focus.
        /// </summary>
        public static MBEvent Event_TrackQuest { get; } = new MBEvent();

        // ------------------------------------------------
        // State
        // ------------------------------------------------
        protected override void Awake()
        {
            // Only the first instance wires input listeners and builds the slot pool, so a second
            // journal does not double-handle every input event.
            if (Instance == null)
            {
                Instance = this;
                frameCounter = new int[1];

                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputSelectDown.AddListener(UIEvent_SelectDown);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputSelectUp.AddListener(UIEvent_SelectUp);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputSelectLeft.AddListener(UIEvent_SelectLeft);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputSelectRight.AddListener(UIEvent_SelectRight);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputConfirm.AddListener(UIEvent_Confirm);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputCancel.AddListener(UIEvent_Cancel);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputExit.AddListener(UIEvent_Exit);

                Event_TrackQuest.AddListener(UIJournalEvent_TrackQuest);

                // Pre-creates 20 objective slots; SetQuestInfoView adds a slot only when a quest
                // needs more than the pool holds.
                for (int i = 0; i < 20; i++) 
                { 
                    emptyJournalSlots.Add(Instantiate(QuestInfoObjectiveTemplate, ObjectiveListContainer).GetComponent<JournalObjective>()); 
                }

            }
        }

        // ------------------------------------------------
        // Logic
        // ------------------------------------------------
        public override bool IsCurrentlyInFocus()
        {
            return base.IsCurrentlyInFocus();
        }

        /// <summary>
        /// Opening sequence: pause event, rebuild the quest entries, reset the selection to 0, then
        /// Show, which moves the selection to the tracked quest if one exists.
        /// </summary>
        public override void GainFocus()
        {
            base.GainFocus();
            MBEvents.MonoBehaviourSingleton<Engine>.Instance.Event_GamePaused.Run();
            
            // Builds the entries before Show so that Show and SetJournalFocus see a non-empty
            // questEntries; both do nothing for quest data while it is empty.
            SetQuestListView();
            questSelectionIndex = 0;
            Show();
            SetJournalFocus(JournalFocus.QuestList);
            UIBook.Show();
            // Forces layout at once so entry positions are final before any later snap reads their
            // world corners.
            LayoutRebuilder.ForceRebuildLayoutImmediate(QuestEntryListParent);
        }

        public override void LoseFocus()
        {
            base.LoseFocus();
            UIBook.Hide();
            Hide();
            
        }
        
        public override void Show()
        {
            base.Show();

            // Layout is rebuilt before selecting, because SetQuestSelection measures world corners
            // to decide how far to scroll.
            LayoutRebuilder.ForceRebuildLayoutImmediate(QuestListLayoutGroup.transform as RectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(ObjectiveList);

            if (questEntries.Count > 0)
            {
                // With a tracked quest, the selection jumps to it. For example, if the tracked
                // entry is third in orderedQuests, questSelectionIndex becomes 2 and replaces the
                // 0 set by GainFocus.
                if (trackedQuestEntry)
                {
                    questSelectionIndex = orderedQuests.IndexOf(trackedQuestEntry);
                }
                
                
                SetQuestSelection(questSelectionIndex);
            }

            // Hides the objective scrollbar's parent object every time the journal opens.
            ObjectiveScrollBar.transform.parent.gameObject.SetActive(false);
        }

        public override void Hide()
        {
            // Focus is reset before the entries are cleared, because SetJournalFocus returns early
            // once questEntries is empty and the journal would reopen in the old focus.
            SetJournalFocus(JournalFocus.QuestList);
            ClearQuestEntries();
            ClearObjectives();
            // Resets the objective list's vertical scroll so the next opening starts at the top.
            ObjectiveList.anchoredPosition = new Vector2(ObjectiveList.anchoredPosition.x, 0);
            
            base.Hide();
        }

        /// <summary>
        /// Switches the active pane. Quest-list focus dims the objective pane to half alpha and
        /// hides its indicator, while objective focus selects the first objective and restores full
        /// alpha. With no quest entries, nothing changes, including currentJournalFocus.
        /// </summary>
        public void SetJournalFocus(JournalFocus journalFocus)
        {
            if (questEntries.Count == 0 || questEntries == null) { return; }

            currentJournalFocus = journalFocus;
            switch (currentJournalFocus)
            {
                case JournalFocus.QuestList:
                    {
                        ObjectiveList.GetComponent<CanvasGroup>().alpha = 0.5f;
                        objectiveSelectionIndex = 0;
                        ObjectiveListIndicator.gameObject.SetActive(false);
                    }
                    break;
                case JournalFocus.ObjectiveList:
                    {
                        objectiveSelectionIndex = 0;
                        // Requires orderedObjectives to be filled already; callers run
                        // SetQuestInfoView first.
                        SetObjectiveSelection(objectiveSelectionIndex);
                        ObjectiveList.GetComponent<CanvasGroup>().alpha = 1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Finds the quest's position in orderedQuests and selects it. The loop does not stop at a
        /// match, so the last match wins; with no match the first quest (index 0) is selected.
        /// </summary>
        public void SetSelectionFromQuest(WytchQuest quest)
        {
            int index = 0;
            foreach (var e in orderedQuests)
            {
                if (e.QuestReference == quest)
                {
                    index = orderedQuests.IndexOf(e);
                }
            }

            questSelectionIndex = index;
            SetQuestSelection(questSelectionIndex);
        }

        // ------------------------------------------------
        // Quest List
        // ------------------------------------------------
        private void SetQuestListView()
        {
            ClearQuestEntries();

            // Copies AddedQuests with ToList before reversing, so the reverse applies to this
            // local list only and entries appear in the opposite order to AddedQuests.
            List<string> addedQuests = PlayerCharacter.Instance.AddedQuests.ToList();
            addedQuests.Reverse();

            

            foreach (string quest in addedQuests)
            {
                WytchQuest wytchQuest;
                // A key that Engine.Quests lacks is logged and gets no entry, so the list skips it
                // rather than failing.
                if (!Engine.Quests.TryGetValue(quest, out wytchQuest))
                {
                    Debug.LogError("Invalid quest key: " + quest);
                }
                else
                {
                    // Quests flagged HandleInBackground get no journal entry at all.
                    if (wytchQuest.HandleInBackground) { continue; }

                    GameObject g = Instantiate(QuestEntryTemplate.gameObject, QuestEntryListParent.transform);
                    g.SetActive(true);
                    JournalQuestEntry inProgressQuest = g.GetComponent<JournalQuestEntry>();
                    
                    
                    if (inProgressQuest != null)
                    {
                        questEntries.Add(inProgressQuest);
                    }
                    JournalQuestEntry entry = g.GetComponent<JournalQuestEntry>();
                    entry.QuestReference = wytchQuest;
                    entry.SetQuestName(wytchQuest.GetDisplayName());
                    entry.SetIcon(wytchQuest.Icon);
                    

                    // Completion decides which sub-list and rect the entry goes into; completed
                    // entries are also dimmed to 0.6 alpha.
                    if (!inProgressQuest.QuestReference.GameSet_Completed)
                    {
                        inProgressQuests.Add(inProgressQuest);
                        inProgressQuest.transform.SetParent(InProgressQuestEntryListRect);
                    }
                    else
                    {
                        completedQuests.Add(inProgressQuest);
                        inProgressQuest.GetComponent<CanvasGroup>().alpha = 0.6f;
                        inProgressQuest.transform.SetParent(CompletedQuestEntryListRect);
                    }

                    
                    // Marks the entry as tracked only when it is the engine's current quest and
                    // not yet completed, so a completed current quest shows no tracked mark.
                    if (wytchQuest == Engine.Instance.CurrentQuest && !wytchQuest.GameSet_Completed)
                    {
                        inProgressQuest.SetTracked(true);
                        trackedQuestEntry = inProgressQuest;
                    }
                }

            }

            // The completed section is shown only when at least one completed quest exists.
            CompletedQuestEntryListRect.gameObject.SetActive(completedQuests.Count > 0);

            // Create an ordered list with all of the main quests first
            List<JournalQuestEntry> tempList = inProgressQuests;
            // Appends completed entries after the in-progress ones, so for 2 in-progress quests
            // and 1 completed one, indices 0 and 1 are in progress and index 2 is completed.
            foreach (var completedQuest in completedQuests)
            {
                tempList.Add(completedQuest);
            }
            orderedQuests = tempList;
            // ---------------------------------
            
            // Add "No Quests in Progress" template
            bool inProgressQuestExists = false;
            // Checks the in-progress rect's children for any JournalQuestEntry to decide whether
            // the placeholder is needed.
            foreach (Transform child in InProgressQuestEntryListRect.transform)
            {
                var inProgressQuest = child.gameObject.GetComponent<JournalQuestEntry>();
                if (inProgressQuest)
                {
                    inProgressQuestExists = true;
                    break;
                }
            }
            
            if (!inProgressQuestExists)
            {
                // The placeholder is created without a parent and then reparented, so its scale is
                // set back to one before it is shown.
                GameObject newEntry = Instantiate(NoQuestTemplate.gameObject);
                noQuestEntry = newEntry;
                newEntry.transform.SetParent(InProgressQuestEntryListRect.transform);
                newEntry.transform.localScale = Vector3.one;
                newEntry.SetActive(true);
            }


            // Set button events
            int index = 0;
            // Wires each entry's button to its position in orderedQuests, so a click selects the
            // same index that keyboard navigation would reach.
            foreach (var quest in orderedQuests)
            {
                // Takes a copy per iteration because index is declared outside the loop; without
                // it every lambda would read the final value, such as 3 for three quests, and go
                // out of range.
                int captureIndex = index;
                quest.mbButton.Event_OnButtonDown.AddListener(() =>
                {
                    SetQuestSelection(captureIndex);
                    SetJournalFocus(JournalFocus.QuestList);
                });
                
                // The prompt button on each entry tracks whichever quest is highlighted when it is
                // pressed, which the button-down listener has just made this entry.
                quest.mbButtonPrompt.Event_OnButtonDown.AddListener(TrackHighlightedQuest);

                index++;
            }
            
            LayoutRebuilder.MarkLayoutForRebuild(QuestEntryListParent);

        }
        
        /// <summary>
        /// Moves the highlight to orderedQuests[index], refills the objective pane for that quest
        /// and scrolls the quest list so the entry stays inside questViewLock. The index must lie
        /// within orderedQuests.
        /// </summary>
        public void SetQuestSelection(int index)
        {
            if (questEntries.Count == 0 || questEntries == null) { return; }
            var previousQuest = currentQuestEntry;
            var nextQuest = orderedQuests[index];
            currentQuestEntry = nextQuest;

            if (currentQuestEntry)
            {
                if (previousQuest != null) { previousQuest.SetUnhilighted(); }

                // Completed quests get SetHilighted(false) and in-progress ones get
                // SetHilighted(true), so the two kinds of entry are highlighted differently.
                if (currentQuestEntry.QuestReference.GameSet_Completed)
                {
                    currentQuestEntry.SetHilighted(false);
                }
                else
                {
                    currentQuestEntry.SetHilighted(true);
                }

                SetQuestInfoView();
                SnapListContainerToViewLock(currentQuestEntry.GetComponent<RectTransform>(), questViewLock, QuestEntryListParent);
            }
        }
        
        /// <summary>
        /// Rebuilds the objective pane for the selected quest. Completed objectives come from the
        /// front of ObjectiveSequence, and the first incomplete objective becomes the current one.
        /// For a sequence of A done, B done, C, D, the pane shows A and B as completed and C as
        /// current, and D is not shown. It then rebuilds orderedObjectives and selects index 0.
        /// </summary>
        public void SetQuestInfoView()
        {
            if (currentQuestEntry == null) { return; }
            
            QuestInfoIcon.sprite = currentQuestEntry.questIcon.sprite;
            QuestInfoTitle.text = currentQuestEntry.questName.text;

            // Returns every pooled slot before refilling, so each rebuild starts from slot 0 of
            // emptyJournalSlots.
            ClearObjectives();

            WytchQuest quest = currentQuestEntry.QuestReference;
            WytchQuestObjective currentQuestObjective = null;
            List<WytchQuestObjective> completedObjectives = new List<WytchQuestObjective>();
            // Stops at the first incomplete objective; objectives after it are not shown, even if
            // they are already marked completed.
            foreach (WytchQuestObjective obj in quest.ObjectiveSequence)
            {
                if (obj.GameSet_Completed)
                {
                    completedObjectives.Add(obj);
                    continue;
                }

                currentQuestObjective = obj;
                break;
            }

            // Next free pool index, shared by completed, current and sub-objective rows so no slot
            // is used twice in one rebuild.
            int accumulatedSlots = 0;
            if (completedObjectives != null)
            {
                CompletedObjectiveListRect.gameObject.SetActive(true);
                foreach(WytchQuestObjective obj in completedObjectives)
                {
                    // Grows the pool by one whenever the next index is past its end, so a quest
                    // with 25 visible rows ends with 25 slots in the pool.
                    if (accumulatedSlots >= emptyJournalSlots.Count) { emptyJournalSlots.Add(Instantiate(QuestInfoObjectiveTemplate, ObjectiveListContainer).GetComponent<JournalObjective>()); }
                    GameObject g = emptyJournalSlots[accumulatedSlots].gameObject;
                    accumulatedSlots++;
                    JournalObjective journalObjective = g.GetComponent<JournalObjective>();
                    completedJournalObjectives.Add(journalObjective);
                    g.transform.SetParent(CompletedObjectiveListRect.transform);
                    // Putting each row at sibling index 2 puts later rows above earlier ones, so
                    // A, B, C end up as C, B, A after the first two children, provided the rect
                    // already has at least two children.
                    g.transform.SetSiblingIndex(2); 
                    g.SetActive(true);
                    
                    journalObjective.SetView(obj, false);
                }
            }
            
            objectiveSelectionIndex = 0;
            if (currentQuestObjective != null)
            {
                MainObjectiveListRect.gameObject.SetActive(true);
                if (accumulatedSlots >= emptyJournalSlots.Count) { emptyJournalSlots.Add(Instantiate(QuestInfoObjectiveTemplate, ObjectiveListContainer).GetComponent<JournalObjective>()); }
                GameObject g = emptyJournalSlots[accumulatedSlots].gameObject;
                accumulatedSlots++;
                JournalObjective journalObjective = g.GetComponent<JournalObjective>();
                completedJournalObjectives.Add(journalObjective);
                g.transform.SetParent(MainObjectiveListRect.transform);
                g.SetActive(true);

                objectives.Add(journalObjective);
                journalObjective.SetView(currentQuestObjective, false);
                // A sub-objective is shown only once every one of its ParentObjectives is
                // completed; a sub-objective with no parents is always shown.
                foreach (WytchQuestObjective subObjective in currentQuestObjective.SubObjectives)
                {
                    bool hasIncompleteParent = false;
                    foreach (WytchQuestObjective objective in subObjective.ParentObjectives)
                    {
                        if (!objective.GameSet_Completed)
                        {
                            hasIncompleteParent = true;
                            break;
                        }
                    }

                    if (!hasIncompleteParent)
                    {
                        if (accumulatedSlots >= emptyJournalSlots.Count) { emptyJournalSlots.Add(Instantiate(QuestInfoObjectiveTemplate, ObjectiveListContainer).GetComponent<JournalObjective>()); }
                        GameObject g1 = emptyJournalSlots[accumulatedSlots].gameObject;
                        accumulatedSlots++;
                        JournalObjective journalObjective1 = g1.GetComponent<JournalObjective>();
                        g1.transform.SetParent(MainObjectiveListRect.transform);
                        g1.SetActive(true);

                        objectives.Add(journalObjective1);
                        journalObjective1.SetView(subObjective, true);
                    }

                }
            }
            else
            {
                MainObjectiveListRect.gameObject.SetActive(false);
            }

            // Reads the rows back in sibling order, main rect first and then completed rect.
            // Navigation therefore follows the visual order, including the reversed completed
            // rows.
            foreach (Transform objectiveTransform in MainObjectiveListRect.transform)
            {
                JournalObjective objectiveTest = (objectiveTransform).GetComponent<JournalObjective>();
                if (objectiveTest != null)
                {
                    orderedObjectives.Add(objectiveTest);
                }
            }
            
            foreach (Transform objectiveTransform in CompletedObjectiveListRect.transform)
            {
                JournalObjective objectiveTest = (objectiveTransform).GetComponent<JournalObjective>();
                if (objectiveTest != null)
                {
                    orderedObjectives.Add(objectiveTest);
                }
            }
            
            SetObjectiveSelection(objectiveSelectionIndex);
            LayoutRebuilder.MarkLayoutForRebuild(ObjectiveList);
        }

        /// <summary>
        /// Used when an objective row is picked directly. It switches to objective focus first,
        /// rebuilding the pane if focus was on the quest list, and then selects the row's index in
        /// the rebuilt list.
        /// </summary>
        public void SetObjectiveSelection(JournalObjective obj)
        {
            FocusOnObjectivesForSelectedQuest();
            SetObjectiveSelection(orderedObjectives.IndexOf(obj));
        }

        /// <summary>
        /// Moves the highlight to orderedObjectives[index] and scrolls ObjectiveList so the row
        /// stays inside objectiveViewLock; the index must be within range.
        /// </summary>
        private void SetObjectiveSelection(int index)
        {
            var nextObjective = orderedObjectives[index];
            var previousObjective = currentJournalObjective;
            currentJournalObjective = nextObjective;
            if (currentJournalObjective)
            {
                if (previousObjective != null) { previousObjective.Highlight(false); }

                currentJournalObjective.Highlight(true);
                SnapListContainerToViewLock(currentJournalObjective.GetComponent<RectTransform>(), objectiveViewLock, ObjectiveList);
            }
        }

        /// <summary>
        /// Expands a section by showing every child except the first, which stays visible in both
        /// states, then rebuilds layout and reselects the current index so the highlight and scroll
        /// match the new layout.
        /// </summary>
        private void ShowTabElements(Tab tab)
        {
            switch (tab)
            {
                case Tab.Completed:
                    foreach (Transform child in CompletedObjectiveListRect.transform)
                    {
                        if (CompletedObjectiveListRect.transform.GetChild(0) != child)
                        {
                            // Hidden rows are also excluded from layout, so turning ignoreLayout
                            // back off is needed for them to take up space again.
                            child.GetComponent<LayoutElement>().ignoreLayout = false;
                            child.gameObject.SetActive(true);
                        }
                    }
                    
                    LayoutRebuilder.ForceRebuildLayoutImmediate(CompletedObjectiveListRect);
                    
                    completedTabShown = true;
                    setObjectiveIndicatorToIndex = true;
                    SetObjectiveSelection(objectiveSelectionIndex);
                    break;
                case Tab.Main:
                    foreach (Transform child in MainObjectiveListRect.transform)
                    {
                        if (MainObjectiveListRect.transform.GetChild(0) != child)
                        {
                            child.GetComponent<LayoutElement>().ignoreLayout = false;
                            child.gameObject.SetActive(true);
                        }
                    }
					
                    LayoutRebuilder.ForceRebuildLayoutImmediate(MainObjectiveListRect);
                    mainTabShown = true;
                    setObjectiveIndicatorToIndex = true;
                    SetObjectiveSelection(objectiveSelectionIndex);
                    break;
            }
        }
        
        /// <summary>
        /// Collapses a section by hiding every child except the first and excluding it from layout.
        /// Only the Completed case reselects the current objective afterwards.
        /// </summary>
        private void HideTabElements(Tab tab)
        {
            switch (tab)
            {
                case Tab.Completed:
                    foreach (Transform child in CompletedObjectiveListRect.transform)
                    {
                        if (CompletedObjectiveListRect.transform.GetChild(0) != child)
                        {
                            child.GetComponent<LayoutElement>().ignoreLayout = true;
                            child.gameObject.SetActive(false);
                        }
                    }
					
                    LayoutRebuilder.ForceRebuildLayoutImmediate(CompletedObjectiveListRect);
                    completedTabShown = false;
                    setObjectiveIndicatorToIndex = true;
                    SetObjectiveSelection(objectiveSelectionIndex);
                    break;
                case Tab.Main:
                    foreach (Transform child in MainObjectiveListRect.transform)
                    {
                        if (MainObjectiveListRect.transform.GetChild(0) != child)
                        {
                            child.GetComponent<LayoutElement>().ignoreLayout = true;
                            child.gameObject.SetActive(false);
                        }
                    }
                    
                    LayoutRebuilder.ForceRebuildLayoutImmediate(MainObjectiveListRect);
                    mainTabShown = false;
                    break;
            }
        }


        // -------------------------------------------------
        // Items
        // -------------------------------------------------

        public void SetItemInfoView()
        {
            if (currentQuestEntry != null)
            {
                // Removes only children that carry a JournalItem, so other children of ItemList
                // stay. Destroy takes effect at the end of the frame.
                foreach (Transform child in ItemList)
                {
                    if (child.GetComponent<JournalItem>())
                    {
                        Destroy(child.gameObject);
                    }
                }

                WytchQuest quest = currentQuestEntry.QuestReference;

                
                QuestItemInventory inventory = PlayerCharacter.Instance.QuestItemInventory;
                
                foreach (WytchQuestObjective obj in quest.ObjectiveSequence)
                {
                    foreach (var itemEntry in obj.CompleteOnAllItemsObtained)
                    {
                        InventoryItem foundItem = itemEntry;
                        foreach (var slot in inventory.Slots)
                        {
                            if (slot.Item == foundItem)
                            {
                                CreateJournalItem(foundItem);
                            }
                        }
                    }
                
                    foreach (var itemEntry in obj.CompleteOnAnyItemObtained)
                    {
                        InventoryItem foundItem = itemEntry;
                        foreach (var slot in inventory.Slots)
                        {
                            if (slot.Item == foundItem)
                            {
                                CreateJournalItem(foundItem);
                            }
                        }
                    }
                
                    foreach (var itemEntry in obj.CompleteOnAnyItemUsed)
                    {
                        InventoryItem foundItem = itemEntry;
                        foreach (var slot in inventory.Slots)
                        {
                            if (slot.Item == foundItem)
                            {
                                CreateJournalItem(foundItem);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Instantiates a row from the template under ItemList, fills it from the item and
        /// activates it, because the template itself may be inactive.
        /// </summary>
        private void CreateJournalItem(InventoryItem inventoryItem)
        {
            GameObject entry = Instantiate(CollectedItemTemplate.gameObject, ItemList.transform);
            JournalItem journalItem = entry.GetComponent<JournalItem>();
            journalItem.Initialize(inventoryItem);
            entry.SetActive(true);
        }
        
        // --------------------------------------------------
        // Utils
        // --------------------------------------------------
        public void SnapListContainerToViewLock(RectTransform selection, RectTransform viewLock, Transform listContainer)
        {
            // Flushes pending layout so the world corners read below reflect any entries just
            // added or moved.
            Canvas.ForceUpdateCanvases();
            
            Vector3[] objectiveCornerArray = new Vector3[4];
            selection.GetWorldCorners(objectiveCornerArray);
            
            Vector3[] viewLockArray = new Vector3[4];
            viewLock.GetWorldCorners(viewLockArray);
            
            float viewLockTopLeft = viewLockArray[1].y;
            float viewLockTopRight = viewLockArray[0].y;
            float cornerBottom = objectiveCornerArray[1].y;
            float cornerTop = objectiveCornerArray[0].y;
                
            // The selection's top is above the lock's top. For example, with a selection top at y
            // 540 and a lock top at 500, the container moves down by 40.
            if (cornerBottom > viewLockTopLeft)
            {
                float sqrD = (cornerBottom - viewLockTopLeft);
                Vector2 newPos = new Vector2(listContainer.transform.position.x, listContainer.transform.position.y - sqrD);
                // SetUpdate(true) makes DOTween run the tween on unscaled time, so it still plays
                // while the time scale is reduced.
                listContainer.DOMove(newPos, 0.3f).SetUpdate(true);
            }

            float testPos = viewLockTopRight;
            // The selection's bottom is below the lock's bottom. For example, with a selection
            // bottom at 80 and a lock bottom at 100, the container moves up by 20. If both checks
            // pass, the second tween is started after the first.
            if (cornerTop < testPos)
            {
                float distance = (testPos - cornerTop);
                Vector2 newPos = new Vector2(listContainer.transform.position.x, listContainer.transform.position.y + distance);
                listContainer.DOMove(newPos, 0.3f).SetUpdate(true);
            }
        }
        
        /// <summary>
        /// Sets ObjectiveList's vertical anchored position from the target's position relative to
        /// QuestListScrollRect, offset by one template row and half the container height. The
        /// result is clamped between 0 and the list height minus the container height.
        /// </summary>
        public void SnapObjectiveListRect(RectTransform target)
        {
            Canvas.ForceUpdateCanvases();
            // Despite its name, this holds the full container height; the half is taken at the
            // next use.
            float halfHeight = ObjectiveListContainer.rect.height;
            Vector2 listPosition = QuestListScrollRect.transform.InverseTransformPoint(ObjectiveList.transform.position);
            Vector2 bottomOfObjectiveList = listPosition - new Vector2(0, QuestInfoObjectiveTemplate.rect.height);
            
            Vector2 targetPosition = QuestListScrollRect.transform.InverseTransformPoint(target.transform.position);
            Vector2 anchoredPosition = bottomOfObjectiveList - targetPosition - new Vector2(0, halfHeight / 2f);

            anchoredPosition = new Vector2(ObjectiveList.anchoredPosition.x, Mathf.Clamp(anchoredPosition.y, 0, ObjectiveList.rect.height - halfHeight));
            ObjectiveList.anchoredPosition = anchoredPosition;
        }

        /// <summary>
        /// Destroys every quest entry in both sections and the placeholder, then empties all four
        /// quest lists so indices from the old build cannot be reused.
        /// </summary>
        private void ClearQuestEntries()
        {
            // Destroy children
            foreach (Transform child in InProgressQuestEntryListRect.transform)
            {
                JournalQuestEntry quest = child.GetComponent<JournalQuestEntry>();
                if (quest)
                {
                    // Tweens are stopped first so none keeps running on an entry that is being
                    // destroyed.
                    quest.StopTweens();
                    Destroy(child.gameObject);
                }
            }

            foreach (Transform child in CompletedQuestEntryListRect.transform)
            {
                JournalQuestEntry quest = child.GetComponent<JournalQuestEntry>();
                if (quest)
                {
                    quest.StopTweens();
                    Destroy(child.gameObject);
                }
            }
            
            if (noQuestEntry) { Destroy(noQuestEntry); }
            noQuestEntry = null;

            // Clean lists
            questEntries.Clear();
            orderedQuests.Clear();
            inProgressQuests.Clear();
            completedQuests.Clear();
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(QuestEntryListParent);
        }

        /// <summary>
        /// Returns all pooled objective slots under ObjectiveList, inactive and reset, and empties
        /// the objective lists. Slots are never destroyed, so the pool only grows.
        /// </summary>
        private void ClearObjectives()
        {
            // Clean up current objective
            if (currentJournalObjective != null)
            {
                currentJournalObjective.Highlight(false);
                currentJournalObjective = null;
                // Set to -1 only when a row was selected; callers that rebuild set it back to 0
                // before selecting.
                objectiveSelectionIndex = -1;
            }
            
            // The null check skips pool entries whose objects have been destroyed, because Unity's
            // overloaded bool conversion treats them as missing.
            foreach (var slot in emptyJournalSlots)
            {
                if (slot) 
                {
                    slot.Reset();
                    slot.transform.SetParent(ObjectiveList.transform);
                    slot.gameObject.SetActive(false);
                }
            }
            
            // Clean lists
            objectives.Clear();
            orderedObjectives.Clear();
            inProgressObjectives.Clear();
            completedJournalObjectives.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(ObjectiveList);

            ObjectiveList.anchoredPosition = Vector2.zero;
        }
        
        // ------------------------------------------------
        // Events
        // ------------------------------------------------

        public void SelectQuest(int index)
        {
            if (questSelectionIndex != index)
            {
                questSelectionIndex = index;
                
                WytchAudio.PlayUINavSound(gameObject);
                SetQuestSelection(questSelectionIndex);
                SetQuestInfoView();
                
                SetJournalFocus(JournalFocus.ObjectiveList);
            }
        }

        /// <summary>
        /// Moves the selection one step down in the focused pane, stopping at the last item without
        /// wrapping. For example, with 3 quests and the selection at index 2, nothing happens.
        /// </summary>
        private void UIEvent_SelectDown()
        {
            if (!IsCurrentlyInFocus()) { return; }
            
            switch (currentJournalFocus)
            {
                case JournalFocus.QuestList:
                    // With one quest or none there is nothing to move to, so no sound plays.
                    if (questEntries.Count > 1)
                    {
                        if (questSelectionIndex + 1 > questEntries.Count - 1) { return; }
                        questSelectionIndex++;
                        WytchAudio.PlayUINavSound(gameObject);
                        SetQuestSelection(questSelectionIndex);
                    }
                    break;
                case JournalFocus.ObjectiveList:
                    if (objectiveSelectionIndex + 1 > orderedObjectives.Count - 1) { return; }
                    objectiveSelectionIndex++;
                    WytchAudio.PlayUINavSound(gameObject);
                    SetObjectiveSelection(objectiveSelectionIndex);
                    break;
            }
        }

        /// <summary>
        /// Mirror of the down handler, stopping at index 0 without wrapping.
        /// </summary>
        private void UIEvent_SelectUp()
        {
            if (!IsCurrentlyInFocus()) { return; }
            
            switch (currentJournalFocus)
            {
                case JournalFocus.QuestList:
                    if (questEntries.Count > 1)
                    {
                        if (questSelectionIndex - 1 < 0) { return; }
                        questSelectionIndex--;
                        WytchAudio.PlayUINavSound(gameObject);
                        SetQuestSelection(questSelectionIndex);
                    }
                    break;
                case JournalFocus.ObjectiveList:
                    if (objectiveSelectionIndex - 1 < 0) { return; }
                    objectiveSelectionIndex--;
                    WytchAudio.PlayUINavSound(gameObject);
                    SetObjectiveSelection(objectiveSelectionIndex);
                    break;
            }
        }

        /// <summary>
        /// Right from the quest list opens the selected quest's objectives; in the objective pane
        /// it does nothing.
        /// </summary>
        private void UIEvent_SelectRight()
        {
            switch (currentJournalFocus)
            {
                case JournalFocus.QuestList:
                    SetQuestInfoView();
                    SetJournalFocus(JournalFocus.ObjectiveList);
                    break;
            }
        }

        private void UIEvent_SelectLeft()
        {
            switch (currentJournalFocus)
            {
                case JournalFocus.ObjectiveList:
                    SetJournalFocus(JournalFocus.QuestList);
                    break;
            }
        }
        
        /// <summary>
        /// Does nothing when the objective pane already has focus, so picking a row there does not
        /// rebuild the pane and drop the current highlight.
        /// </summary>
        private void FocusOnObjectivesForSelectedQuest()
        {
            if (currentJournalFocus == JournalFocus.ObjectiveList) { return; }
            SetQuestInfoView();
            SetJournalFocus(JournalFocus.ObjectiveList);
        }

        private void UIEvent_Confirm()
        {
            if (!IsCurrentlyInFocus()) { return; }
            
            switch (currentJournalFocus)
            {
                case JournalFocus.QuestList:
                    SetQuestInfoView();
                    SetJournalFocus(JournalFocus.ObjectiveList);
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Cancel steps back one level: from objectives to the quest list, and from the quest list
        /// back to the game, which hands focus away from the journal.
        /// </summary>
        private void UIEvent_Cancel()
        {
            if (!IsCurrentlyInFocus()) { return; }
            
            switch (currentJournalFocus)
            {
                case JournalFocus.QuestList:
                    WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
                    
                    MonoBehaviourSingleton<UIManager>.Instance.SetFocus(Focus.GAME);

                    break;
                case JournalFocus.ObjectiveList:
                    SetJournalFocus(JournalFocus.QuestList);
                    break;
            }
        }

        /// <summary>
        /// Exit leaves the journal from either pane in one step.
        /// </summary>
        private void UIEvent_Exit()
        {
            if (!IsCurrentlyInFocus()) { return; }
            WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
            MonoBehaviourSingleton<UIManager>.Instance.SetFocus(Focus.GAME);
        }
        
        
        private void UIJournalEvent_TrackQuest()
        {
            if (!IsCurrentlyInFocus()) { return; }
            
            TrackHighlightedQuest();
        }

        /// <summary>
        /// Toggles tracking on the highlighted quest. Tracking the already tracked entry clears it
        /// and sets the engine's current quest to null; any other entry replaces the previous
        /// tracked one. Completed quests and an empty selection are ignored.
        /// </summary>
        private void TrackHighlightedQuest()
        {
            switch (currentJournalFocus)
            {
                case JournalFocus.QuestList:
                case JournalFocus.ObjectiveList:
                    if (!currentQuestEntry) { break; }
                    if (currentQuestEntry.QuestReference.GameSet_Completed) { break; }
                    WytchAudio.PlayUINavSound(gameObject);
                    if (trackedQuestEntry == currentQuestEntry)
                    {
                        trackedQuestEntry.SetTracked(false);
                        trackedQuestEntry = null;
                        Engine.Instance.CurrentQuest = null;
                        
                        
                        UIGame.Instance.questInfoUpdate.SetSwapped();
                        // After CurrentQuest changes, the engine's current objective is recomputed
                        // before the game UI redraws from it.
                        Engine.Instance.UpdateCurrentObjective();
                        UIGame.Instance.UpdateObjectiveUI();
                        break;
                    }
                    
                    if (trackedQuestEntry) { trackedQuestEntry.SetTracked(false); }
                    currentQuestEntry.SetTracked(true);
                    trackedQuestEntry = currentQuestEntry;
                    
                    UIGame.Instance.questInfoUpdate.SetSwapped();
                    Engine.Instance.CurrentQuest = trackedQuestEntry.QuestReference;
                    Engine.Instance.UpdateCurrentObjective();
                    UIGame.Instance.UpdateObjectiveUI();
                    break;
            }
        }
    }
}
