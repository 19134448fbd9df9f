using TMPro;
using UnityEngine;

/// <summary>
/// Displays build date/time on startup and in stat menu.
/// </summary>
public class WytchBuildInfo : MonoBehaviour
{
    private void Awake()
    {
        string display = "";
        if (WytchBuildSettings.Instance.DemoMode)
        {
            display = "Demo ";
        }
        else if (WytchBuildSettings.Instance.ClosedBetaMode)
        {
            display = "CLOSEDBETA ";
        }

        display += WytchBuildSettings.Instance.BuildDate;

        GetComponent<TextMeshProUGUI>().text = display;
    }
}
