/*
 * Adds a bool extension that returns the "On" or "Off" string, in the UI category, from
 * WytchLocalize.TranslateAndAddToTerms.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Wytchwood
{
    public static class UIExtensions
    {
        public static string AsOnOffLocalized(this bool bvar)
        {
            if (bvar)
            {
                return WytchLocalize.TranslateAndAddToTerms("On", "UI");
            }
            return WytchLocalize.TranslateAndAddToTerms("Off", "UI");
        }
    }
}
