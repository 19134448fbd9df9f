/*
 * Builds and runs the settings submenu that both the main menu and the in-game menu use. Start
 * builds a UIButtonGroup from the button fields. It hides the language, graphics and feedback
 * buttons when the build settings say so, and the credits button when no MainMenu is assigned. It
 * then binds each button's callbacks. Toggle and cycle callbacks write straight into
 * PreferencesManager.Data and refresh the labels through UpdateText. Submenu callbacks turn off
 * this group's selection and hand it to the audio, graphics or remap screens, and BackCallback
 * saves preferences and returns selection to whichever parent menu is set.
 */
using DG.Tweening;
using UnityEngine;
using Rewired.UI.ControlMapper;
using Wytchwood;

public class MainMenuSettings : MonoBehaviour
{
    /// <summary>
    /// Both are fetched from this same GameObject in Awake, so those components must sit beside
    /// this one; the audio and graphics callbacks use their button groups.
    /// </summary>
    public MainMenuGraphics Graphics { get; private set; }
    public MainMenuAudio Audio { get; private set; }

    /// <summary>
    /// Wherever both are checked, MainMenu wins over IngameMenu.
    /// </summary>
    public MainMenuV2 MainMenu;
    public UIMenuV2 IngameMenu;

    public GameObject settingsButtonsRoot;

    public UIButtonMenu audioButton;
    public UIButtonMenu qualitySettingsButton;
    public UIButtonMenu remapSettingsButton;
    public UIButtonMenu languageSettingsButton;
    public UIButtonMenu feedbackButton;
    public UIButtonMenu creditsButton;
    public UIButtonMenu dialogSpeedButton;
    public UIButtonMenu cameraSwayButton;
    public UIButtonMenu noControllerRumble;
    public UIButtonMenu backSettingsButton;

    public ControlMapper mapper;

    public UIButtonGroup settingsButtonGroup { get; private set; }

    private void Awake()
    {
        Graphics = GetComponent<MainMenuGraphics>();
        Audio = GetComponent<MainMenuAudio>();
    }

    void Start()
    {
        // The group starts with selection disabled, so the settings stay inert until a parent menu
        // enables them.
        settingsButtonGroup = new UIButtonGroup();
        settingsButtonGroup.GameObjectRoot = settingsButtonsRoot;
        settingsButtonGroup.EnableSelection(false, true);

        settingsButtonGroup.AddButton(audioButton);

        // Hidden buttons are deactivated and never added to the group, so navigation skips them.
        if (!WytchBuildSettings.Instance.HideLanguageOption)
            settingsButtonGroup.AddButton(languageSettingsButton);
        else
            languageSettingsButton.gameObject.SetActive(false);

        if(!WytchBuildSettings.Instance.HideGraphicSettings)
            settingsButtonGroup.AddButton(qualitySettingsButton);
        else
            qualitySettingsButton.gameObject.SetActive(false);

        settingsButtonGroup.AddButton(remapSettingsButton);

        if (!WytchBuildSettings.Instance.HideFeedback)
            settingsButtonGroup.AddButton(feedbackButton);
        else
            feedbackButton.gameObject.SetActive(false);


        if (MainMenu != null)
            settingsButtonGroup.AddButton(creditsButton);
        else
            creditsButton.gameObject.SetActive(false);

        settingsButtonGroup.AddButton(dialogSpeedButton);
        settingsButtonGroup.AddButton(cameraSwayButton);
        settingsButtonGroup.AddButton(noControllerRumble);
        settingsButtonGroup.AddButton(backSettingsButton);

        audioButton.Initialize_Menu("Audio", AudioMenuCallback, StopSelection);
        qualitySettingsButton.Initialize_Menu("Graphics", GraphicsMenuCallback, StopSelection);
        remapSettingsButton.Initialize_Menu("Controls", ShowRemapMenuSelectionCallback, StopSelection);
        languageSettingsButton.Initialize_Menu("Language",null,NextLanguage);
        // Left and right input cycle languages both ways, while the confirm callback only steps
        // forward.
        languageSettingsButton.OnInputRight = NextLanguage;
        languageSettingsButton.OnInputLeft = PrevLanguage;
        creditsButton.Initialize_Menu("Credits", CreditsCallback,null);
        feedbackButton.Initialize_Menu("Feedback",null, FeedbackCallback);

        dialogSpeedButton.Initialize_Menu("Dialog Speed",null,IncreaseDialogSpeed);
        dialogSpeedButton.OnInputRight = IncreaseDialogSpeed;
        dialogSpeedButton.OnInputLeft = DecreaseDialogSpeed;
        cameraSwayButton.Initialize_Menu("Camera Sway", null,CameraSwayCallback);
        noControllerRumble.Initialize_Menu("No Rumble", null, noRumbleCallback);

        backSettingsButton.Initialize_Menu("Back", BackCallback, StopSelection);

        // If neither menu is set, OnSelection stays unassigned.
        if (MainMenu != null)
            settingsButtonGroup.OnSelection = MainMenu.ResetButtonSelection;
        else if(IngameMenu!=null)
            settingsButtonGroup.OnSelection = IngameMenu.ResetButtonSelection;

        UpdateText();

        // Re-renders the labels once preferences finish loading, so values read after Start still
        // show.
        PreferencesManager.PrefsEvent_ReadComplete.AddListener(UpdateText);


    }

    /// <summary>
    /// Refreshes the labels whenever the menu is shown; on first activation this runs before Start.
    /// </summary>
    private void OnEnable()
    {
        UpdateText();
    }

    private void FeedbackCallback()
    {
        // Saves and returns selection to the parent menu first, so feedback opens from there.
        BackCallback();
        if (MainMenu != null)
            MainMenu.FeedbackCallback();
        else if (IngameMenu != null)
            IngameMenu.FeedbacktSelectionCallback();
    }

    private void CreditsCallback()
    {
        settingsButtonGroup.EnableSelection(false, true);
        MainMenu.ShowCredits();
    }

    private void noRumbleCallback()
    {
        PreferencesManager.Data.DisableRumble = !PreferencesManager.Data.DisableRumble;
        UpdateText();
        // Player.Instance is dereferenced, so a player must exist even in the main menu.
        Player.Instance.PlayerInput.Rumble(RumbleAmount.MEDIUM);

    }

    private void CameraSwayCallback()
    {
        PreferencesManager.Data.CameraSway = !PreferencesManager.Data.CameraSway;
        UpdateText();
    }

    private void DecreaseDialogSpeed()
    {
        // Speed steps by 0.5 within 0.5 to 4 and wraps around: from 0.5, subtracting gives 0,
        // which is below 0.5, so it becomes 4.
        PreferencesManager.Data.TextSpeed -= .5f;
        if (PreferencesManager.Data.TextSpeed < .5)
            PreferencesManager.Data.TextSpeed = 4f;
        UpdateText();
    }

    private void IncreaseDialogSpeed()
    {
        // From 4, adding gives 4.5, which is above 4, so it wraps to 0.5; from 3.5 it reaches 4
        // and stays.
        PreferencesManager.Data.TextSpeed += .5f;
        if (PreferencesManager.Data.TextSpeed > 4)
            PreferencesManager.Data.TextSpeed = .5f;
        UpdateText();
    }

    private void AudioMenuCallback()
    {
        settingsButtonGroup.EnableSelection(false, true);
        Audio.audioButtonGroup.EnableSelection(true, true);
    }

    private void GraphicsMenuCallback()
    {
        settingsButtonGroup.EnableSelection(false, true);
        Graphics.graphicsButtonGroup.EnableSelection(true, true);
    }

    private void ShowRemapMenuSelectionCallback()
    {
        settingsButtonGroup.EnableSelection(false, true);
        mapper.Open();
    }

    /// <summary>
    /// Gives selection back to this group after the ControlMapper opened by
    /// ShowRemapMenuSelectionCallback closes.
    /// </summary>
    public void OnRemapScreenClosed()
    {
        settingsButtonGroup.EnableSelection(true, true);
    }

    private void PrevLanguage() {
        WytchLocalize.NextLanguage(-1);
        UpdateText();
    }

    private void NextLanguage()
    {
        WytchLocalize.NextLanguage(1);
        UpdateText();
    }

    

    private void UpdateText()
    {
        cameraSwayButton.SetAfterText(": " + PreferencesManager.Data.CameraSway.AsOnOffLocalized());
        noControllerRumble.SetAfterText(": " + PreferencesManager.Data.DisableRumble.AsOnOffLocalized());
        // The cast truncates, so a TextSpeed of 1.5 shows as 150%.
        int newText = (int)(PreferencesManager.Data.TextSpeed * 100);
        dialogSpeedButton.SetAfterText(": " + newText + "%");
        // Shows the current language name as reported by I2 Localization.
        languageSettingsButton.SetAfterText(": "+I2.Loc.LocalizationManager.CurrentLanguage);
    }

    private void StopSelection()
    {
        // Unlike the other disable calls, this one passes false as the second argument.
        settingsButtonGroup.EnableSelection(false, false);
    }

    public void BackCallback()
    {
        // Changes made in this menu are written out here, whenever Back or Feedback runs.
        PreferencesManager.Instance.SavePreferences();

        settingsButtonGroup.EnableSelection(false, true);
        if (MainMenu != null)
            MainMenu.menuButtonGroup.EnableSelection(true, true);
        else if (IngameMenu != null)
            IngameMenu.menuButtonGroup.EnableSelection(true, true);
    }

}
