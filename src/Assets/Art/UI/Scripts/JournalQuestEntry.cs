/*
 * Drives the look of one quest entry in the journal list across three states: plain, highlighted
 * and tracked. From how the branches use them, color2 is the highlighted colour, color3 the
 * tracked colour and color1 the plain one. The box keeps color3 while tracked and color1
 * otherwise, whatever the highlight. SetHilighted and SetUnhilighted set the highlight, and
 * SetTracked repaints for the current highlight state, so the three can be called in any order.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    public class JournalQuestEntry : MonoBehaviour
    {
        public bool tracked;
        public bool hilighted;

        public WytchQuest QuestReference;

        public Image questIcon;
        public TextMeshProUGUI questName;
        public Image box;
        public InputPromptText trackedText;
        public GameObject prompt;
        public Image underline;
        public Color color1;
        public Color color2;
        public Color color3;

        public Sprite fill;
        public Sprite outline;

        public MBButton mbButton;
        public MBButton mbButtonPrompt;
        Tween tween;

        public void SetQuestName(string name)
        {
            questName.text = name;
        }

        public void SetIcon(Sprite icon)
        {
            questIcon.gameObject.SetActive(icon != null);
            questIcon.sprite = icon;
        }

        public void SetHilighted(bool trackable)
        {
            questIcon.color = color2;
            questName.color = color2;
            box.sprite = fill;
            box.color = tracked ? color3 : color1;
            trackedText.promptText.color = color2;
            // The underline fills from its current amount to full over half a second.
            // SetUpdate(true) makes it run on unscaled time, so it still plays while the game's
            // time scale is zero.
            tween = underline.DOFillAmount(1.0f, 0.5f).SetUpdate(true);
            prompt.SetActive(trackable);
            hilighted = true;
        }

        public void SetUnhilighted()
        {
            questIcon.color = tracked ? color3 : color1;
            questName.color = tracked ? color3 : color1;
            box.sprite = outline;
            box.color = tracked ? color3 : color1;
            trackedText.promptText.color = tracked ? color3 : color1;
            // The running fill tween is stopped before the fill is zeroed; otherwise it would keep
            // refilling the underline after unhighlighting.
            tween.Kill();
            underline.fillAmount = 0.0f;
            prompt.SetActive(false);
            hilighted = false;
        }

        public void SetTracked(bool isTracked)
        {
            tracked = isTracked;

            // The prompt offers the opposite of the current state: a tracked quest shows the
            // "Untrack" key, and an untracked one shows "Track".
            var key = tracked ? "Untrack" : "Track";
            trackedText.SetPromptText(key);

            if (tracked)
            {
                // A highlight wins over tracking for the icon, name and prompt colours, while the
                // box colour stays tied to tracking alone.
                questIcon.color = hilighted ? color2 : color3;
                questName.color = hilighted ? color2 : color3;
                box.sprite = hilighted ? fill : outline;
                box.color = tracked ? color3 : color1;
                trackedText.promptText.color = hilighted ? color2 : color3;
            }
            else
            {
                questIcon.color = hilighted ? color2 : color1;
                questName.color = hilighted ? color2 : color1;
                box.sprite = hilighted ? fill : outline;
                box.color = color1;
                trackedText.promptText.color = hilighted ? color2 : color1;
            }
        }

        public void StopTweens()
        {
            tween.Kill();
        }
    }
}
