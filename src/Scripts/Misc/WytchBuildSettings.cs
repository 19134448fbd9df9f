using UnityEngine;

// The build's flags (demo, closed beta, hidden menu options, FPS display). Instance is the asset registered
// as resource "WytchBuildSettings", or a default one when none is registered.
public class WytchBuildSettings : ScriptableObject
{
    static WytchBuildSettings instance;

    public static WytchBuildSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<WytchBuildSettings>("WytchBuildSettings");
                if (instance == null) instance = CreateInstance<WytchBuildSettings>();
            }
            return instance;
        }
    }

    public bool ShowFPS;
    public bool DemoMode;
    public bool ClosedBetaMode;
    public string ClosedBetaModeCode = "";
    public bool HideFeedback = true;
    public bool HideGraphicSettings;
    public bool HideLanguageOption;
    public string BuildDate = "";
}
