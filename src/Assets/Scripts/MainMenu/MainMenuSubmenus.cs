/*
 * Builds the graphics and audio settings pages, each as a UIButtonGroup made by the shared
 * CreateGroup, with selection off at first. Each button gets a label and callbacks, and UpdateText
 * refreshes the value shown after the label. Audio buttons change a volume in
 * PreferencesManager.Data through a reference and pass it to WytchAudio. Back on either page turns
 * its own group off and the MainMenuSettings group on, so both pages need a MainMenuSettings on
 * their GameObject.
 */
using UnityEngine;
using Wytchwood;

// The graphics page of the settings menu (on the MainMenuSettings object): full screen on/off, back.
public class MainMenuGraphics : MonoBehaviour
{
    public GameObject buttonsRoot;
    public UIButtonMenu fullScreenButton;
    public UIButtonMenu backButton;

    public UIButtonGroup graphicsButtonGroup { get; private set; }

    void Awake()
    {
        graphicsButtonGroup = MainMenuAudio.CreateGroup(this, buttonsRoot, fullScreenButton, backButton);
        fullScreenButton.Initialize_Menu("Full Screen", null, ToggleFullScreen);
        // Full screen has only two states, so left and right both flip it, just as confirm does.
        fullScreenButton.OnInputLeft = fullScreenButton.OnInputRight = ToggleFullScreen;
        backButton.Initialize_Menu("Back", BackCallback);
        UpdateText();
    }

    void ToggleFullScreen()
    {
        bool full = !Screen.fullScreen;
        Screen.fullScreen = full;
        // Shows the value just requested rather than reading Screen.fullScreen back.
        fullScreenButton.SetAfterText(": " + full.AsOnOffLocalized());
    }

    void UpdateText()
    {
        fullScreenButton.SetAfterText(": " + Screen.fullScreen.AsOnOffLocalized());
    }

    public void BackCallback()
    {
        graphicsButtonGroup.EnableSelection(false, true);
        GetComponent<MainMenuSettings>().settingsButtonGroup.EnableSelection(true, true);
    }
}

// The audio page of the settings menu (on the MainMenuSettings object): master, music and effects volume in steps of 10, back.
public class MainMenuAudio : MonoBehaviour
{
    public GameObject buttonsRoot;
    public UIButtonMenu volumeButton;
    public UIButtonMenu musicVolumeButton;
    public UIButtonMenu effectsVolumeButton;
    public UIButtonMenu backButton;

    public UIButtonGroup audioButtonGroup { get; private set; }

    void Awake()
    {
        audioButtonGroup = CreateGroup(this, buttonsRoot, volumeButton, musicVolumeButton, effectsVolumeButton, backButton);
        Setup(volumeButton, "Volume", VolumeType.All);
        Setup(musicVolumeButton, "Music Volume", VolumeType.Music);
        Setup(effectsVolumeButton, "Effects Volume", VolumeType.SFX);
        backButton.Initialize_Menu("Back", BackCallback);
        UpdateText();
    }

    void OnEnable()
    {
        // The null check skips the refresh until Awake has built the group; after that, each
        // enable shows the current volumes.
        if (audioButtonGroup != null) UpdateText();
    }

    internal static UIButtonGroup CreateGroup(MonoBehaviour page, GameObject root, params UIButton[] buttons)
    {
        var group = new UIButtonGroup();
        group.GameObjectRoot = root;
        foreach (var b in buttons) group.AddButton(b);
        var settings = page.GetComponent<MainMenuSettings>();
        // OnSelection comes from the main menu if there is one, else from the in-game menu, else
        // it stays unset.
        if (settings != null && settings.MainMenu != null) group.OnSelection = settings.MainMenu.ResetButtonSelection;
        else if (settings != null && settings.IngameMenu != null) group.OnSelection = settings.IngameMenu.ResetButtonSelection;
        group.EnableSelection(false, true);
        return group;
    }

    void Setup(UIButtonMenu button, string label, VolumeType type)
    {
        button.Initialize_Menu(label, null, () => Change(type, 10f, true));
        button.OnInputRight = () => Change(type, 10f, false);
        button.OnInputLeft = () => Change(type, -10f, false);
    }

    /// <summary>
    /// Returns a reference to a field of the preferences data, so writing through it changes the
    /// stored value itself; any type other than Music or SFX maps to the master Volume.
    /// </summary>
    static ref float Volume(VolumeType type)
    {
        var d = PreferencesManager.Data;
        if (type == VolumeType.Music) return ref d.MusicVolume;
        if (type == VolumeType.SFX) return ref d.EffectsVolume;
        return ref d.Volume;
    }

    void Change(VolumeType type, float step, bool wrap)
    {
        ref float v = ref Volume(type);
        // Confirm wraps past the top: 95 + 10 = 105 > 100 gives 0. Left and right clamp instead:
        // 95 + 10 gives 100, and 5 - 10 gives 0.
        v = wrap && v + step > 100f ? 0f : Mathf.Clamp(v + step, 0f, 100f);
        WytchAudio.SetVolume(type, v);
        UpdateText();
    }

    void UpdateText()
    {
        // The int cast truncates, so 55.9 shows as 55%.
        volumeButton.SetAfterText(": " + (int)Volume(VolumeType.All) + "%");
        musicVolumeButton.SetAfterText(": " + (int)Volume(VolumeType.Music) + "%");
        effectsVolumeButton.SetAfterText(": " + (int)Volume(VolumeType.SFX) + "%");
    }

    public void BackCallback()
    {
        // Volume changes made on this page are saved here, when leaving it.
        PreferencesManager.Instance.SavePreferences();
        audioButtonGroup.EnableSelection(false, true);
        GetComponent<MainMenuSettings>().settingsButtonGroup.EnableSelection(true, true);
    }
}
