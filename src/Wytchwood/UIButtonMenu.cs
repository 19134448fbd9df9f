/*
 * Builds menu buttons on top of UIButton. UIButtonMenu holds a localized label with optional
 * untranslated after-text, a highlight that follows pointer enter and exit, UI sounds, and two
 * callbacks set through Initialize_Menu. UIButtonSaveSlot and UIButtonConfirm fill in their own
 * fields and then go through Initialize_Menu, so pressing them follows the same
 * sound-then-callbacks path.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    // A menu holding UIButtons in groups: hovering a grouped button tells the menu which one is selected.
    public interface MenuSetIndexInterface
    {
        void SetButtonSelection(int index);
    }

    // A labelled menu button. Pressing it (UIButton.onClick) plays the confirm sound, then runs onPressed and onSelected.
    public class UIButtonMenu : UIButton
    {
        public TextMeshProUGUI label;
        public GameObject highlight;
        public bool NoSound;

        string text = "";
        string afterText = "";
        Action onSelected;
        Action onPressed;

        public UIButtonMenu()
        {
            isInteractable = true;
            isSelectable = true;
        }

        public void Initialize_Menu(string label, Action onSelected, Action onPressed = null)
        {
            this.onSelected = onSelected;
            this.onPressed = onPressed;
            SetText(label);
        }

        public void SetText(string value)
        {
            // The value is translated under the Menu category, and a null result becomes an empty
            // string. Any afterText is kept and shown after it.
            text = WytchLocalize.TranslateAndAddToTerms(value, "Menu", null) ?? "";
            RefreshLabel();
        }

        public void SetAfterText(string value)
        {
            // afterText is appended without translation. For example, the text Volume with the
            // afterText ": 5" shows "Volume: 5".
            afterText = value ?? "";
            RefreshLabel();
        }

        void RefreshLabel()
        {
            // Without a label object, both strings are still kept but nothing is displayed.
            if (label != null)
            {
                label.text = text + afterText;
            }
        }

        public override void ButtonEvent_OnButtonDown()
        {
            if (!NoSound)
            {
                WytchAudio.PostEvent("Play_sfx_ui_confirm", gameObject);
            }
            // onPressed runs before onSelected, and either one may be null.
            onPressed?.Invoke();
            onSelected?.Invoke();
        }

        public override void ButtonEvent_OnButtonEnter()
        {
            // The base enter handling runs first, then the highlight is shown and the navigation
            // sound plays.
            base.ButtonEvent_OnButtonEnter();
            if (highlight != null)
            {
                highlight.SetActive(true);
            }
            if (!NoSound)
            {
                WytchAudio.PlayUINavSound(gameObject);
            }
        }

        public override void ButtonEvent_OnButtonExit()
        {
            base.ButtonEvent_OnButtonExit();
            if (highlight != null)
            {
                highlight.SetActive(false);
            }
        }
    }

    // A save slot of the file selection: date, current quest title and icon.
    public class UIButtonSaveSlot : UIButtonMenu
    {
        public TextMeshProUGUI dateGUI;
        public TextMeshProUGUI questTitleGUI;
        public Image questIcon;

        public void Initialize_SaveSlot(string date, string questTitle, Sprite icon, Action onSelected, Action onPressed)
        {
            // All three fields must be assigned. A missing one throws here, before the callbacks
            // are set.
            dateGUI.text = date;
            questTitleGUI.text = questTitle;
            questIcon.sprite = icon;
            // Passes null as the label, so the main text becomes whatever the localizer returns
            // for null, or an empty string if that is null.
            Initialize_Menu(null, onSelected, onPressed);
        }
    }

    // A yes/no button of the file selection's confirmation panel.
    public class UIButtonConfirm : UIButtonMenu
    {
        public void Initialize_Confirm(string label, Action onConfirm, Action onPressed)
        {
            // onConfirm becomes onSelected, so on press onPressed runs first and the confirm
            // action second.
            Initialize_Menu(label, onConfirm, onPressed);
        }
    }
}
