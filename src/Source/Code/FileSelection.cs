/*
 * Drives the save slot picker used both for starting a new game and for loading one.
 * RetrieveGameDataInfo builds one GameDataInfo per slot from SaveManager, InitializeSaveSlots
 * turns those into the slot buttons, and Show animates the panel in. Menu input arrives through
 * listeners on mainMenu and is routed to the slot buttons or to confirmationPanel according to the
 * two inFocus flags. Most choices go through the confirmation panel, whose confirm path hides both
 * panels before the stored load, create or delete action runs. Loading ends in LoadStartScene,
 * which waits for Event_SaveGameReady and then changes to the saved scene.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MBEvents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wytchwood;

public class FileSelection : MonoBehaviour
{
    public Sprite defaultSprite;

    [Header("References")]
    public RectTransform saveSlotParent;
    public CanvasGroup saveSlotParentCG;
    public TextMeshProUGUI headerText;
    public RectTransform mainPanel;
    public CanvasGroup mainPanelCanvasGroup;
    public CanvasGroup overlay;

    [Header("Data")]
    public MainMenuV2 mainMenu;
    public UIButtonGroup parentMenu;
    public List<GameData> gameData;
    /// <summary>
    /// One entry per slot index, rebuilt by RetrieveGameDataInfo; InitializeSaveSlots indexes it by
    /// slot number, so it must be filled first.
    /// </summary>
    public List<GameDataInfo> gameDataInfo; 

    #region GameDataInfo Class
    /// <summary>
    /// Display snapshot of one slot, filled from GameData or built as an empty placeholder.
    /// </summary>
    public class GameDataInfo
    {
        public bool isEmpty;

        public int slot;
        public System.DateTime dateSaved;
        public string questName;
        public string playTime;
        /// <summary>
        /// Set only on the placeholder made when a slot's data exists but GetGameDataFromSlot
        /// returns null; such an entry still has isEmpty true.
        /// </summary>
        public bool UnableToRead;

        public GameDataInfo(GameData data)
        {
            isEmpty = false;

            slot = data.Slot;
            dateSaved = data.TimeSaved;
            questName = data.PlayerData.CurrentQuest;
            playTime = data.ToPlayTimeString();
        }

        /// <summary>
        /// Used for an "empty" representation of a save file
        /// </summary>
        public GameDataInfo()
        {
            // Slot -1 marks an entry with no file behind it, which ContinueMostRecentData checks;
            // the default DateTime is DateTime.MinValue, so an empty entry is never later than a
            // real save time.
            isEmpty = true;
            slot = -1;
            dateSaved = new System.DateTime();
            questName = "";
        }

        public static GameDataInfo CreateEmpty()
        {
            return new GameDataInfo();
        }
    }
    #endregion

    public FileSelectionConfirmationPanel confirmationPanel;

    public UIButtonGroup saveSlotSelectionGroup { get; private set; }

    [Header("Constants")]
    public int amountOfSaves = 3;

    [Header("Debug")]
    public int currentSelectionIndex = -1;
    public UIButtonSaveSlot slot1;
    public UIButtonSaveSlot slot2;
    public UIButtonSaveSlot slot3;

    public enum FileSelectionType
    {
        NEW_GAME,
        LOAD_GAME,
    }
    public FileSelectionType currentType;

    /// <summary>
    /// True while the slot list owns menu input; cleared during a confirmation or a hide, and set
    /// again by the confirmation panel when it closes.
    /// </summary>
    public bool inFocus;

    /// <summary>
    /// Subscribes to mainMenu's input events for the object's lifetime; every handler checks the
    /// focus flags itself, so they can stay attached while the panel is hidden.
    /// </summary>
    public void Awake()
    {
        mainMenu.Event_InputSelectUp.AddListener(UIEvent_InputSelectUp);
        mainMenu.Event_InputSelectDown.AddListener(UIEvent_InputSelectDown);
        mainMenu.Event_InputConfirm.AddListener(UIEvent_InputConfirm);
        mainMenu.Event_InputCancel.AddListener(UIEvent_InputCancel);
        mainMenu.Event_InputDelete.AddListener(UIEvent_InputDelete);
        if (saveSlotSelectionGroup == null)
        {
            CreateButtonGroup();
        }
    }

    /// <summary>
    /// Fills gameDataInfo for slots 0 to amountOfSaves-1 in order, so list index equals slot
    /// number. An existing but unreadable slot gets an empty entry flagged UnableToRead instead of
    /// being dropped, which keeps that alignment.
    /// </summary>
    public void RetrieveGameDataInfo()
    {
        gameDataInfo = new List<GameDataInfo>();
        for (int x = 0; x < amountOfSaves; x++)
        {
            //it exists, we should show the latest quest and the stuff
            if (SaveManager.Instance.GameDataExists(x))
            {
                var data = SaveManager.Instance.GetGameDataFromSlot(x);
                if (data != null)
                {
                    gameDataInfo.Add(new GameDataInfo(data));
                }
                else
                {
                    var gameInfo = GameDataInfo.CreateEmpty();
                    gameInfo.UnableToRead = true;
                    gameDataInfo.Add(gameInfo);
                }
            }
            //empty
            else
            {
                gameDataInfo.Add(GameDataInfo.CreateEmpty());
            }
        }
    }

    /// <summary>
    /// Rereads every slot and returns the entry with the latest dateSaved. Entries are keyed by
    /// date, so when two share a date the first in slot order is kept, and all empty entries
    /// collapse into one. If no slot holds a save, that empty entry wins and its slot is -1, which
    /// ContinueMostRecentData rejects.
    /// </summary>
    public GameDataInfo GetMostRecentGameDataInfo()
    {
        RetrieveGameDataInfo();

        Dictionary<System.DateTime, GameDataInfo> dataDates = new Dictionary<System.DateTime, GameDataInfo>();
        List<System.DateTime> dates = new List<System.DateTime>();

        foreach (GameDataInfo data in gameDataInfo)
        {
            if (dataDates.ContainsKey(data.dateSaved) == false)
            {
                dataDates.Add(data.dateSaved, data);
                dates.Add(data.dateSaved);
            }
        }

        var latest = dates.ToArray().Max();

        return dataDates[latest];
    }

    public void Show()
    {
        this.gameObject.SetActive(true);

        mainPanelCanvasGroup.alpha = 0;
        overlay.alpha = 0;
        mainPanel.localScale = Vector2.one * 0.9f;

        // SetUpdate(true) runs the sequence on unscaled time, so it still plays when
        // Time.timeScale is 0.
        var seq = DOTween.Sequence().SetUpdate(true);

        seq.Append(overlay.DOFade(0.8f, 0.5f));
        seq.Join(mainPanel.DOScale(Vector2.one, 0.5f));
        seq.Join(mainPanelCanvasGroup.DOFade(1f, 0.5f));

        seq.Play();

        inFocus = true;

        // Highlights the first slot so keyboard or pad navigation has a starting selection.
        SetButtonSelection(0);
    }

    public void Hide(TweenCallback callback = null)
    {
        // Focus drops at once so input during the fade-out is ignored.
        inFocus = false;

        var seq = DOTween.Sequence().SetUpdate(true);

        seq.Append(overlay.DOFade(0f, 0.15f));
        seq.Join(mainPanelCanvasGroup.DOFade(0f, 0.15f));
        seq.Join(mainPanel.DOScale(Vector2.one * 0.9f, 0.15f));

        // The extra 0.2 s interval delays deactivation and the callback until after the 0.15 s
        // fade.
        seq.AppendInterval(0.2f);
        seq.Play().OnComplete(() =>
        {
            OnHideCallback(callback);
        });
    }

    /// <summary>
    /// Deactivates the object and restores the shown alpha and scale, then runs the caller's action
    /// last, so an action such as DeleteData reopening the list starts from an inactive object.
    /// </summary>
    private void OnHideCallback(TweenCallback callback)
    {
        mainPanel.localScale = Vector2.one;
        this.gameObject.SetActive(false);
        overlay.alpha = 0.8f;
        mainPanelCanvasGroup.alpha = 1f;
        mainPanel.localScale = Vector2.one;

        callback?.Invoke();
    }

    public void NewGameSelection()
    {
        InitializeFileSelector(FileSelectionType.NEW_GAME);
    }
    public void LoadGameSelection()
    {
        InitializeFileSelector(FileSelectionType.LOAD_GAME);
    }

    private void CreateButtonGroup()
    {
        saveSlotSelectionGroup = new UIButtonGroup();
        saveSlotSelectionGroup.AddButton(slot1);
        saveSlotSelectionGroup.AddButton(slot2);
        saveSlotSelectionGroup.AddButton(slot3);
    }

    /// <summary>
    /// The order matters: InitializeSaveSlots reads both currentType and the freshly rebuilt
    /// gameDataInfo before Show makes the panel visible.
    /// </summary>
    private void InitializeFileSelector(FileSelectionType fileSelectionType)
    {
        switch (fileSelectionType)
        {
            case FileSelectionType.NEW_GAME:
                headerText.text = WytchLocalize.TranslateAndAddToTerms("Select slot to save your data", "Menu", null);
                break;
            case FileSelectionType.LOAD_GAME:
                headerText.text = WytchLocalize.TranslateAndAddToTerms("Select data to load", "Menu", null);
                break;
        }

        currentType = fileSelectionType;
        RetrieveGameDataInfo();
        InitializeSaveSlots();
        Show();
    }

    /// <summary>
    /// A filled slot shows its save date and play time, its quest name and icon, and selects that
    /// slot when pressed. An empty slot is offered as New Data in NEW_GAME mode but disabled in
    /// LOAD_GAME mode, where an unreadable file shows a warning instead of No Data.
    /// </summary>
    private void InitializeSaveSlots()
    {
        if (saveSlotSelectionGroup == null)
            CreateButtonGroup();

        for (int x = 0; x < amountOfSaves; x++)
        {
            // Copied into a local so each lambda captures its own slot number rather than the
            // single loop variable shared by every iteration.
            int slotNum = x;

            //it exists, we should show the latest quest and the stuff
            if (!(gameDataInfo[x].isEmpty))
            {
                var data = gameDataInfo[x];
                string saveDisplayName = (data.slot + 1).ToString();

                string questDisplay = WytchLocalize.TranslateAndAddToTerms("No Current Quest", "UI", null);
                Sprite questIconSprite = null;
                // A quest name missing from Engine.Quests is logged and leaves the No Current
                // Quest text.
                if (!string.IsNullOrEmpty(data.questName))
                {
                    if(Engine.Quests.ContainsKey(data.questName) == false)
                    {
                        Debug.LogError("Quest not found: " + data.questName);
                    }
                    else
                    {
                        questDisplay = Engine.Quests[data.questName].GetDisplayName();
                        questIconSprite = Engine.Quests[data.questName].Icon;
                    }
                }

                // Any filled slot without a resolvable quest icon falls back to the icon of the
                // QuestGoat quest.
                if(questIconSprite == null)
                {
                    questIconSprite = Engine.Quests["QuestGoat"].Icon;
                }

                // A fixed en-US culture keeps the date format the same whatever the player's
                // system locale.
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
                var dateString = data.dateSaved.ToString(ci) + " - " + data.playTime;
                ((UIButtonSaveSlot)(saveSlotSelectionGroup.Buttons[x])).Initialize_SaveSlot(dateString, questDisplay, questIconSprite, () => OnFileSelected(slotNum), StopButtons);
            }
            //empty slot
            else
            {
                switch(currentType)
                {
                    case FileSelectionType.NEW_GAME:
                        UIButtonSaveSlot uibutton = ((UIButtonSaveSlot)saveSlotSelectionGroup.Buttons[x]);
                        uibutton.Initialize_SaveSlot("", WytchLocalize.TranslateAndAddToTerms("New Data", "Menu", null), defaultSprite, () => OnFileSelected(slotNum), StopButtons);
                        uibutton.SetInteractable(true);
                        break;
                    case FileSelectionType.LOAD_GAME:
                        var displayNameText = WytchLocalize.TranslateAndAddToTerms("No Data", "Menu", null);
                        if(gameDataInfo[x].UnableToRead) displayNameText = "UNABLE TO READ SAVED GAME";
                        UIButtonSaveSlot uibutton2 = ((UIButtonSaveSlot)saveSlotSelectionGroup.Buttons[x]);

                        uibutton2.Initialize_SaveSlot("", displayNameText, defaultSprite, null, null);
                        uibutton2.SetInteractable(false);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The inFocus guard makes a second press during a confirmation or hide do nothing. In NEW_GAME
    /// mode an existing file needs an overwrite confirmation while a free slot goes straight to
    /// CreateNewData; LOAD_GAME always asks first. GameDataExists is checked again here, so an
    /// unreadable slot also counts as existing and gets the overwrite prompt.
    /// </summary>
    public void OnFileSelected(int slot)
    {
        if (inFocus == false)
            return;

        inFocus = false;

        UIButtonSaveSlot uibutton = ((UIButtonSaveSlot)saveSlotSelectionGroup.Buttons[slot]);
        switch (currentType)
        {
            case FileSelectionType.NEW_GAME:
                //if there's data, we want confirmation
                if(SaveManager.Instance.GameDataExists(slot))
                {
                    ShowConfirmationPanel(uibutton, () => CreateNewData(slot), "Overwrite this data?", "WARNING: This cannot be undone.", "Yes", "Cancel");
                }
                else
                {
                    //when starting a brand new file, we don't need confirmation
                    CreateNewData(slot);
                }
                break;
            case FileSelectionType.LOAD_GAME:
                ShowConfirmationPanel(uibutton, () =>LoadData(slot), "Load this data?", "", "Yes", "Cancel");
                break;
        }
    }

    /// <summary>
    /// Passes the slot for previewing and the confirm action to the panel, then moves input focus
    /// to it; the flag is cleared here as well because the delete path reaches this without going
    /// through OnFileSelected.
    /// </summary>
    private void ShowConfirmationPanel(UIButtonSaveSlot saveSlot, TweenCallback callback, string mainMessageString, string subMessageString = "", string confirmButtonString = "Yes", string denyButtonString = "Cancel")
    {
        confirmationPanel.InitializeConfirmationPanel(saveSlot, callback, mainMessageString, subMessageString, confirmButtonString, denyButtonString);

        inFocus = false;
        confirmationPanel.inFocus = true;
    }

    /// <summary>
    /// Clears every highlight and highlights the given index; -1 only clears and leaves
    /// currentSelectionIndex unchanged.
    /// </summary>
    public void SetButtonSelection(int index)
    {
        saveSlotSelectionGroup.ResetAllButtons();
        if (index != -1)
        {
            currentSelectionIndex = index;
            saveSlotSelectionGroup.Buttons[currentSelectionIndex].OnButtonEnter();
        }
    }

    /// <summary>
    /// Records the index without calling OnButtonEnter on that button.
    /// </summary>
    public void ButtonSetSelection(int index)
    {
        saveSlotSelectionGroup.ResetAllButtons();
        currentSelectionIndex = index;
    }

    public void StartButtons()
    {
        saveSlotSelectionGroup.EnableSelection(true);
    }

    public void StopButtons()
    {
        saveSlotSelectionGroup.EnableSelection(false);
    }

    /// <summary>
    /// Slot -1 means the newest entry is an empty one, so the main menu's buttons are re-enabled
    /// instead of loading.
    /// </summary>
    public void ContinueMostRecentData()
    {
        PreferencesManager.Data.GameSlot = GetMostRecentGameDataInfo().slot;

        if (PreferencesManager.Data.GameSlot == -1)
        {
            Debug.LogError("No GameData Slot");
            mainMenu.menuButtonGroup.EnableSelection(true);

            return;
        }
        LoadStartScene();
    }

    /// <summary>
    /// The slot becomes the active game slot before loading, and preferences are then saved so that
    /// choice persists.
    /// </summary>
    public void LoadData(int slot)
    {
        PreferencesManager.Data.GameSlot = slot;
        LoadStartScene();
        PreferencesManager.Instance.SavePreferences();
    }

    public void DeleteData(int slot)
    {
        SaveManager.Instance.DeleteSavedData(slot);
        InitializeFileSelector(currentType);
    }

    /// <summary>
    /// Clears whatever is in the slot first so the load that follows starts from fresh data, then
    /// selects the slot and asks for the long fade-in.
    /// </summary>
    public void CreateNewData(int slot)
    {
        SaveManager.Instance.DeleteSavedData(slot);

        PreferencesManager.Data.GameSlot = slot;

        Debug.Log($"Engine Save slot = {PreferencesManager.Data.GameSlot} | Should be {slot}");

        Engine.Instance.SetLongFadeIn(true);
        LoadStartScene();
        PreferencesManager.Instance.SavePreferences();
    }

    public void OverwriteFile(int slot)
    {
        PreferencesManager.Data.GameSlot = slot;
        LoadStartScene();
    }



    /// <summary>
    /// Subscribes to Event_SaveGameReady before calling LoadSaveGameData so the ready event is
    /// handled even if it is raised during that call; then restores normal time scale and UI
    /// visibility for gameplay.
    /// </summary>
    private void LoadStartScene()
    {
        Engine.Instance.ClearCurrentQuest();
        Engine.Instance.Event_SaveGameReady.AddListener(OnSaveGameReady);
        Engine.Instance.LoadSaveGameData(true);
        Time.timeScale = 1;
        UIManager.Instance.SetUIVisibility(true);
    }

    [EventAttributeRunWhenDisabled]
    private void OnSaveGameReady()
    {
        Engine.Instance.Event_SaveGameReady.RemoveListener(OnSaveGameReady);
        string sceneName = SaveManager.Instance.GameData.PlayerData.CurrentScene;
        if (string.IsNullOrEmpty(sceneName))
            sceneName = "witchhouse_house";
        else if (Application.CanStreamedLevelBeLoaded(sceneName) == false)
        {
            Debug.LogError("Unknown Scene: " + sceneName);
            sceneName = "witchhouse_house";
        }
        else if (sceneName == "MainMenu" || sceneName == "Disclaimer")
        {
            Debug.LogError("Saved Menu Scene: " + sceneName);
            sceneName = "witchhouse_house";
        }

        Engine.Instance.Event_ChangeScenes.Run(sceneName);
    }

    /// <summary>
    /// Used after a denied confirmation; with the index at -1, confirm and delete do nothing until
    /// the player navigates again.
    /// </summary>
    public void ReturnToPanel()
    {
        saveSlotSelectionGroup.ResetAllButtons();
        currentSelectionIndex = -1;
    }


    #region EventListeners
    /// <summary>
    /// Each block drives its own button group through GetNextButtonIndex, chosen by whichever focus
    /// flag is set.
    /// </summary>
    public void UIEvent_InputSelectUp()
    {
        if (inFocus)
        {
            int nextIndex = saveSlotSelectionGroup.GetNextButtonIndex(currentSelectionIndex, -1);
            SetButtonSelection(nextIndex);
        }

        if (confirmationPanel.inFocus)
        {
            int nextIndex = confirmationPanel.promptSelectionGroup.GetNextButtonIndex(confirmationPanel.currentSelectionIndex, 1);
            confirmationPanel.SetButtonSelection(nextIndex);
        }
    }

    public void UIEvent_InputSelectDown()
    {
        if (inFocus)
        {
            int nextIndex = saveSlotSelectionGroup.GetNextButtonIndex(currentSelectionIndex, 1);
            SetButtonSelection(nextIndex);
        }

        if (confirmationPanel.inFocus)
        {
            int nextIndex = confirmationPanel.promptSelectionGroup.GetNextButtonIndex(confirmationPanel.currentSelectionIndex, 1);
            confirmationPanel.SetButtonSelection(nextIndex);
        }
    }

    public void UIEvent_InputConfirm()
    {
        if (inFocus)
        {
            if (currentSelectionIndex == -1)
                return;
            saveSlotSelectionGroup.Buttons[currentSelectionIndex].OnButtonDown();
        }
        // If the first block opened the confirmation panel, the panel's Show has reset its
        // currentSelectionIndex to -1, so this check returns instead of pressing a prompt button
        // with the same input.
        if (confirmationPanel.inFocus)
        {
            if (confirmationPanel.currentSelectionIndex == -1)
                return;
            confirmationPanel.promptSelectionGroup.Buttons[confirmationPanel.currentSelectionIndex].OnButtonDown();
        }
    }

    /// <summary>
    /// Cancelling the slot list re-enables parentMenu's buttons once the hide finishes; in the
    /// confirmation panel cancel acts as pressing the deny button.
    /// </summary>
    public void UIEvent_InputCancel()
    {
        if (inFocus)
        {
            Hide(() =>
            {
                parentMenu.EnableSelection(true);
            });
        }

        if (confirmationPanel.inFocus)
        {
            confirmationPanel.promptSelectionGroup.ResetAllButtons();
            confirmationPanel.denyButton.OnButtonDown();
        }
    }

    /// <summary>
    /// Asks before deleting the selected slot; on confirm both panels hide, then DeleteData removes
    /// the file and InitializeFileSelector rebuilds and reopens the list in the same mode.
    /// </summary>
    public void UIEvent_InputDelete()
    {
        if (inFocus)
        {
            if (currentSelectionIndex == -1)
                return;

            UIButtonSaveSlot uibutton = ((UIButtonSaveSlot)saveSlotSelectionGroup.Buttons[currentSelectionIndex]);
            ShowConfirmationPanel(uibutton, () => DeleteData(currentSelectionIndex), "Delete this data?", "WARNING: This cannot be undone.", "Yes", "Cancel");
        }
    }
    #endregion
}
