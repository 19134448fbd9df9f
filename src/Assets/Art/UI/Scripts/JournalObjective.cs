/*
 * Builds one objective row of the journal from a WytchQuestObjective. SetView fills the title and
 * spawns an ObjectiveInfo row from ObjectiveInfoPrefab for each detail line, recording each row in
 * addedInfo. Reset destroys those rows so the same component can be filled again, and it has to
 * run between two SetView calls. Clicking the row through its MBButton asks the parent UIJournal
 * to select it. Highlight shows or hides the detail body and forces the layout to resize in the
 * same frame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    public class JournalObjective : MonoBehaviour
    {
        public TextMeshProUGUI ObjectiveTitleText;

        public Image ObjectiveStatusIcon;
        public Image ObjectiveStatusCheck;
        public Image back;
        public RectTransform ObjectiveBodyRectTransform;

        public GameObject ObjectiveInfoPrefab;

        public GameObject spacer;
        public GameObject subLine;
        public GameObject completionIcon;

        /// <summary>
        /// Every row that SetView spawns is kept here so Reset can destroy it. SetView never clears
        /// this list, so two SetView calls without a Reset in between leave the rows of both calls
        /// under the body.
        /// </summary>
        public List<ObjectiveInfo> addedInfo;

        public WytchQuestObjective wytchQuestObjectiveReference;

        /// <summary>
        /// Returns the row to a blank state for reuse. The font style goes back to Normal because
        /// only the subobjective branch of SetView sets it, and a top-level view would otherwise
        /// keep a strikethrough left over from an earlier view.
        /// </summary>
        public void Reset()
        {
            wytchQuestObjectiveReference = null;
            ObjectiveTitleText.text = "";

            foreach (var x in addedInfo)
            {
                Destroy(x.gameObject);
            }

            addedInfo.Clear();

            ObjectiveTitleText.fontStyle = FontStyles.Normal;
        }

        private void Awake()
        {
            // The MBButton must sit on the same GameObject, or this line throws. A click then
            // reports this row to the nearest UIJournal above it in the hierarchy.
            GetComponent<MBButton>().Event_OnButtonDown.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            GetComponentInParent<UIJournal>().SetObjectiveSelection(this);
        }

        public void SetView(WytchQuestObjective objectiveData, bool subobjective)
        {
            wytchQuestObjectiveReference = objectiveData;
            ObjectiveTitleText.text = objectiveData.GetUIDisplay();

            // These are the top-level defaults: the completion icon is shown, and the sub line and
            // spacer are hidden. The subobjective branch below overrides them.
            completionIcon.SetActive(true);
            subLine.SetActive(false);
            spacer.SetActive(false);

            // The title uses GetUIDisplay, while this extra row, added only when UIDisplay is
            // non-empty, shows GetDisplayName.
            if (!string.IsNullOrEmpty(objectiveData.UIDisplay))
            {
                var spawnedInfo = Instantiate(ObjectiveInfoPrefab, ObjectiveBodyRectTransform.transform)
                    .GetComponent<ObjectiveInfo>();

                addedInfo.Add(spawnedInfo);

                // CompletedObjective must be assigned before SetText or any SetAs call, because
                // those methods read it to decide whether the row is drawn grey and checked.
                spawnedInfo.CompletedObjective = objectiveData.GameSet_Completed;
                spawnedInfo.SetText(objectiveData.GetDisplayName());
                spawnedInfo.gameObject.SetActive(true);
            }

            // Unless HideItems is set, each entry in the four requirement lists gets its own row,
            // in a fixed order: required items, collect items, use items, then recipes. For
            // example, two items to obtain and one recipe give three rows after the optional
            // display row.
            if (!objectiveData.HideItems)
            {
                foreach (var x in objectiveData.CompleteOnAllItemsObtained)
                {
                    var spawnedInfo = Instantiate(ObjectiveInfoPrefab, ObjectiveBodyRectTransform.transform)
                        .GetComponent<ObjectiveInfo>();

                    addedInfo.Add(spawnedInfo);

                    spawnedInfo.CompletedObjective = objectiveData.GameSet_Completed;
                    spawnedInfo.SetAsRequiredItem(x);
                    spawnedInfo.gameObject.SetActive(true);
                }

                foreach (var x in objectiveData.CompleteOnAnyItemObtained)
                {
                    var spawnedInfo = Instantiate(ObjectiveInfoPrefab, ObjectiveBodyRectTransform.transform)
                        .GetComponent<ObjectiveInfo>();

                    addedInfo.Add(spawnedInfo);

                    spawnedInfo.CompletedObjective = objectiveData.GameSet_Completed;
                    spawnedInfo.SetAsCollectItem(x);
                    spawnedInfo.gameObject.SetActive(true);
                }

                foreach (var x in objectiveData.CompleteOnAnyItemUsed)
                {
                    var spawnedInfo = Instantiate(ObjectiveInfoPrefab, ObjectiveBodyRectTransform.transform)
                        .GetComponent<ObjectiveInfo>();

                    addedInfo.Add(spawnedInfo);

                    spawnedInfo.CompletedObjective = objectiveData.GameSet_Completed;
                    spawnedInfo.SetAsUseItem(x);
                    spawnedInfo.gameObject.SetActive(true);
                }

                foreach (var x in objectiveData.CompleteOnLearningRecipes)
                {
                    var spawnedInfo = Instantiate(ObjectiveInfoPrefab, ObjectiveBodyRectTransform.transform)
                        .GetComponent<ObjectiveInfo>();

                    addedInfo.Add(spawnedInfo);

                    spawnedInfo.CompletedObjective = objectiveData.GameSet_Completed;
                    spawnedInfo.SetAsLearnRecipe(x);
                    spawnedInfo.gameObject.SetActive(true);
                }
            }

            // A subobjective swaps the completion icon for the indent line and spacer. It marks
            // completion by striking through the title, with the check image below as well.
            if (subobjective)
            {
                completionIcon.SetActive(false);
                subLine.SetActive(true);
                spacer.SetActive(true);
                if (objectiveData.GameSet_Completed)
                {
                    ObjectiveTitleText.fontStyle = FontStyles.Strikethrough;
                }
                else
                {
                    ObjectiveTitleText.fontStyle = FontStyles.Normal;
                }
            }

            // The check image follows the completion flag for top-level rows and subobjectives
            // alike.
            ObjectiveStatusCheck.gameObject.SetActive(objectiveData.GameSet_Completed);
        }

        public void Highlight(bool active)
        {
            back.enabled = active;
            ObjectiveBodyRectTransform.gameObject.SetActive(active);

            // The rebuilds go from the body outward to this row and then to its parent. Each level
            // then measures the already-updated size of the one inside it, so the list resizes in
            // the same frame the body is shown or hidden.
            LayoutRebuilder.ForceRebuildLayoutImmediate(ObjectiveBodyRectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
        }
    }
}
