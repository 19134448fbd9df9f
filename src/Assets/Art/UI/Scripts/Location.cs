/*
 * Serializable data for a place name and its icon, with the name translated on request under the
 * "Location" category.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    [System.Serializable]
    public class Location
    {
        public string DisplayName;
        public Sprite Icon;

        public string GetDisplayNameLocalized()
        {
            return WytchLocalize.TranslateAndAddToTerms(DisplayName, "Location");
        }
    }
}
