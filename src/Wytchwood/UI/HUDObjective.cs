/*
 * Manages one objective row in the HUD: its text, an optional item icon, a progress bar with an
 * "(owned/needed)" label, and a check-mark animation. SetValues binds a HUDObjectiveInfo, fills
 * the text from its thisObj, activates the row, then calls SetUpProgress. SetUpProgress picks an
 * icon and chooses between a counter-based bar, an inventory-count bar, or no bar. ResetValues
 * clears the binding and hides the row for reuse. A language-change listener rebinds the current
 * reference so the text is fetched again.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using MBEvents;

namespace Wytchwood
{
    public class HUDObjective : MonoBehaviour
    {
        public RectTransform rectTransform;
        public TextMeshProUGUI objectiveText;
        public CanvasGroup canvasGroup;
        /// <summary>
        /// Null while the row is empty; Event_LangugeChanged and SetUpProgress both check for that
        /// before using it.
        /// </summary>
        public HUDObjectiveInfo currentQuestReference;
        
        [Header("Extra Info")]
        public Image checkMark;
        public Image ItemIcon;
        public List<Sprite> checkAnimation;
        public Slider animationSlider;
        public RectTransform progress;
        public Image fillBar;
        public TextMeshProUGUI progressionValue;
        /// <summary>
        /// Holds the last clamped ratio from SetProgress. SetUpProgress reads it to stop updating
        /// once the objective is completed and the bar is full.
        /// </summary>
        public float fillAmount;
        public bool hasProgressBar;

        void Start()
        {
            WytchLocalize.Event_LanguageChanged.AddListener(Event_LangugeChanged);
        }

        [EventAttributeRunWhenDisabled]
        void Event_LangugeChanged()
        {
            if (currentQuestReference != null)
            {
                // Rebinding re-reads GetUIDisplay and reruns the progress setup in the new
                // language.
                SetValues(currentQuestReference);
            }
        }

        /// <summary>
        /// Does nothing for a null item or one without a sprite. A recipe item shows only if the
        /// player has discovered it, matched by the recipe GameObject's name. This method never
        /// hides the icon; ResetValues does that.
        /// </summary>
        private void SetIcon(InventoryItem item)
        {
            if (item != null && item.Sprite != null)
            {
                Recipe recipeCheck = item.GetComponent<Recipe>();

                if (recipeCheck != null)
                {
                    if (!Player.Instance.Character.DiscoveredRecipes.Contains(recipeCheck.gameObject.name))
                    {
                        return;
                    }
                }

                ItemIcon.gameObject.SetActive(true);
                ItemIcon.sprite = item.Sprite;
            }
        }
        
        public void SetProgress(int amountOwned, int amountNeeded)
        {
            // Only the label is capped. For example, 120 owned of 10 needed shows "(99/10)", while
            // the ratio 12 clamps to a full bar.
            string amountOwnedS = amountOwned < 99 ? amountOwned.ToString() : "99";
            string amountNeededS = amountNeeded.ToString();

            progressionValue.text =  "(" + amountOwnedS + "/" + amountNeededS + ")";

            // With a positive owned count and zero needed, float division gives infinity, which
            // clamps to 1.
            float value = (float)amountOwned / (float)amountNeeded;
            fillAmount = Mathf.Clamp(value, 0f, 1f);
            fillBar.fillAmount = fillAmount;
        }

        public void SetUpProgress()
        {
            if (currentQuestReference == null) return;

            // A completed objective with a full bar is left as it is.
            if (currentQuestReference.thisObj.GameSet_Completed && fillAmount == 1f)
            {
                return;
            }

            // Get item image(s)
            if (!currentQuestReference.thisObj.HideItems)
            {
                // Icon priority is the first entry of the all-items list, then the any-obtained
                // list, then the any-used list; HideItems skips all three.
                if (currentQuestReference.thisObj.CompleteOnAllItemsObtained.Count > 0)
                {
                    SetIcon((currentQuestReference.thisObj.CompleteOnAllItemsObtained[0]));
                }
                else if (currentQuestReference.thisObj.CompleteOnAnyItemObtained.Count > 0)
                {
                    SetIcon((currentQuestReference.thisObj.CompleteOnAnyItemObtained[0]));
                }
                else if (currentQuestReference.thisObj.CompleteOnAnyItemUsed.Count > 0)
                {
                    SetIcon((currentQuestReference.thisObj.CompleteOnAnyItemUsed[0]));
                }
            }

            // Set progression bar
            if (currentQuestReference.thisObj.CounterTotal > 0)
            {
                hasProgressBar = true;

                SetProgress(currentQuestReference.thisObj.GameSet_Counter, currentQuestReference.thisObj.CounterTotal);

                progress.gameObject.SetActive(true);
            }
            else if (currentQuestReference.thisObj.progression.item == null)
            {
                hasProgressBar = false;
                progress.gameObject.SetActive(false);
            }
            else
            {
                hasProgressBar = true;

                progress.gameObject.SetActive(true);

                var item = currentQuestReference.thisObj.progression.item;

                // Get the total amount needed
                SetIcon(item);
                int totalNeeded = currentQuestReference.thisObj.progression.quantity;
                int itemCount = 0;

                // Ingredients are counted in the hidden inventory. Other items are counted in the
                // main inventory, and the tool inventory is checked only when that count is zero,
                // so the two counts are never added together.
                if (item.IsIngredient)
                {
                    itemCount = InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.HiddenPlayerInventory, item.name);
                }
                else
                {
                    itemCount = InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.Inventory, item.name);

                    if (itemCount == 0) // Check if the player owns it in their tool inventory
                    {
                        itemCount = InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.PlayerToolInventory, item.name);
                    }
                }

                // Get the number of items the player owns
                SetProgress(itemCount, totalNeeded);
            }
        }

        /// <summary>
        /// questReference is dereferenced without a check, so it must not be null. If its thisObj
        /// is null, the reference is stored but the row is left unchanged.
        /// </summary>
        public void SetValues(HUDObjectiveInfo questReference)
        {
            currentQuestReference = questReference;

            if (currentQuestReference.thisObj != null)
            {
                objectiveText.text = currentQuestReference.thisObj.GetUIDisplay();
                gameObject.name = currentQuestReference.thisObj.GetUIDisplay();
                gameObject.SetActive(true);

                SetUpProgress();

                // Forces the layout to resize to the new text in this same frame.
                LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            }
        }

        public void AnimateCheck(float percentage)
        {
            //Remap the percentage onto the animation frames so it doesn't snap
            percentage = Mathf.Clamp(percentage, 0, 1);
            // For example, 10 frames at 0.55 gives Lerp(0, 9, 0.55) = 4.95, which rounds to frame
            // 5.
            int frame = Mathf.RoundToInt(Mathf.Lerp(0, checkAnimation.Count - 1, percentage));

            checkMark.sprite = checkAnimation[frame];
        }

        public void ResetValues()
        {
            currentQuestReference = null;
            objectiveText.text = "";
            gameObject.name = "Empty";
            gameObject.SetActive(false);
            // Returns the row to a blank, hidden state so SetValues can reuse it; the check mark
            // and icon are turned off.
            animationSlider.value = 0;

            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }

            hasProgressBar = false;
            checkMark.enabled = false;
            ItemIcon.gameObject.SetActive(false);

            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }
    }
}
