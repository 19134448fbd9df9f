/*
 * Data for something the player can inspect or interact with: its name and lore, translated
 * through WytchLocalize, plus keywords, locations and tiered weaknesses. The helpers check whether
 * an inventory item matches a weakness and give a point on the object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public class Entity : MonoBehaviour
    {
        public string DisplayName;
        public string Lore;
        public bool ShowNameOnHighlight = true;
        public bool BlockInteraction { get; set; }
        public bool NoInspecting;
        public List<KeyWord> Keywords = new List<KeyWord>();
        public GameObject hiddenItem;
        public List<Location> Locations = new List<Location>();
        public List<TieredWeakness> tieredWeaknesses = new List<TieredWeakness>();
        public string onInspectAKEvent = string.Empty;
        public string onCancelInspectAKEvent = string.Empty;

        public Character Character => GetComponent<Character>();

        public string GetDisplayNameLocalized()
        {
            // A null or empty DisplayName falls back to the GameObject's name.
            return WytchLocalize.TranslateAndAddToTerms(string.IsNullOrEmpty(DisplayName) ? name : DisplayName, "EntityName");
        }

        public string GetLoreLocalized()
        {
            return WytchLocalize.TranslateAndAddToTerms(Lore, "EntityLore");
        }

        public bool HasWeaknessToInventoryItem(InventoryItem item)
        {
            // Matches by name, not by reference, so distinct items with the same name count. A
            // null item, or a weakness entry with no item, never matches.
            return item != null && tieredWeaknesses.Exists(w => w.item != null && w.item.name == item.name);
        }

        public Vector3 GetColliderCenter()
        {
            // Uses a Collider's bounds centre when one is present, otherwise the transform
            // position.
            return TryGetComponent(out Collider col) ? col.bounds.center : transform.position;
        }
    }
}
