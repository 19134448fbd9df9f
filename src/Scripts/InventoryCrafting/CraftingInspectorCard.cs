using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Wytchwood
{
    // The crafting menu's card for the selected ingredient: its name, lore and where it is found.
    public class CraftingInspectorCard : MonoBehaviour
    {
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI LoreText;
        public TextMeshProUGUI LocationsText;

        public void Setup(string displayName, string lore, List<Location> locations)
        {
            NameText.text = displayName;
            LoreText.text = lore;
            LocationsText.text = string.Join("\n", (locations ?? new List<Location>()).Select(l => l.GetDisplayNameLocalized()));
        }

        public void Clear()
        {
            NameText.text = LoreText.text = LocationsText.text = string.Empty;
        }
    }
}
