/*
 * Each notice is built from a text and an optional sprite. The text is the item's localized entity
 * name, or the recipe's name after a translated prefix, falling back to the object's name. Add
 * trims entries Unity already destroyed, evicts the oldest when full, clones the template beside
 * it and schedules the clone's timed destruction. FullReset clears everything at once.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    // The HUD list of "item got" / "recipe learned" notices: each is a copy of notificationTemplate (an Image icon and a
    // TextMeshProUGUI text inside) that lives displayDuration seconds; at most maxShown at once, the oldest goes first.
    public class ItemNotificationDisplay : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public GameObject notificationTemplate;
        public float displayDuration = 3f;
        public int maxShown = 5;

        readonly List<GameObject> shown = new List<GameObject>();

        public void AddNotification(InventoryItem item)
        {
            if (item == null) return;
            Add(item.Sprite, item.Entity != null ? item.Entity.GetDisplayNameLocalized() : item.name);
        }

        public void AddNotification(Recipe recipe)
        {
            if (recipe == null) return;
            InventoryItem item = recipe.GetComponent<InventoryItem>();
            string name = item != null && item.Entity != null ? item.Entity.GetDisplayNameLocalized() : recipe.name;
            Add(item != null ? item.Sprite : null, WytchLocalize.TranslateAndAddToTerms("New Recipe", "UI", null) + ": " + name);
        }

        void Add(Sprite icon, string text)
        {
            // Notices whose timer has already destroyed them read as null and are dropped, so the
            // cap counts only live ones; with maxShown 5 and five live, the oldest goes.
            shown.RemoveAll(g => g == null);
            if (shown.Count >= maxShown)
            {
                Destroy(shown[0]);
                shown.RemoveAt(0);
            }
            // Cloned under the template's parent so it joins the same layout; the clone is
            // activated explicitly, which lets the template itself stay hidden.
            GameObject go = Instantiate(notificationTemplate, notificationTemplate.transform.parent);
            go.SetActive(true);
            Image image = go.GetComponentInChildren<Image>(true);
            if (image != null) image.sprite = icon;
            TextMeshProUGUI label = go.GetComponentInChildren<TextMeshProUGUI>(true);
            if (label != null) label.text = text;
            shown.Add(go);
            // The timer destroys the clone; the list entry is cleared on the next Add.
            Destroy(go, displayDuration);
        }

        public void FullReset()
        {
            foreach (GameObject go in shown)
            {
                if (go != null) Destroy(go);
            }
            shown.Clear();
        }
    }
}
