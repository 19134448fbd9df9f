/*
 * Modal yes/no prompt shown over the save slot list, previewing the chosen slot and holding the
 * action to run on confirm. FileSelection opens it with InitializeConfirmationPanel and routes
 * input to it while its inFocus is set; closing it hands focus and button input back to the
 * parent.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using Wytchwood;

public class FileSelectionConfirmationPanel : MonoBehaviour 
{
    public FileSelection parent;

    public RectTransform mainPanel;
    public CanvasGroup mainPanelCanvasGroup;
    public CanvasGroup overlay;

    public TextMeshProUGUI mainMessage;
    public TextMeshProUGUI subMessage;

    public UIButtonGroup promptSelectionGroup { get; } = new UIButtonGroup();

    public UIButtonConfirm confirmButton;
    public UIButtonConfirm denyButton;

    public RectTransform selectionIndicator;

    public int currentSelectionIndex = -1;

    public TweenCallback confirmAction;

    public UIButtonSaveSlot displaySave;

    public bool inFocus;


    /// <summary>
    /// Confirm is added first and deny second, so index 0 is confirm and 1 is deny.
    /// </summary>
    private void Awake()
    {
        promptSelectionGroup.AddButton(confirmButton);
        promptSelectionGroup.AddButton(denyButton);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);

        mainPanel.localScale = (Vector2.one * 0.9f);
        mainPanelCanvasGroup.alpha = 0;
        overlay.alpha = 0;
        // No prompt button is selected until navigation input arrives.
        currentSelectionIndex = -1;

        var seq = DOTween.Sequence().SetUpdate(true);

        seq.Append(overlay.DOFade(0.8f, 0.3f));
        seq.Join(mainPanel.DOScale(Vector2.one, 0.15f));
        seq.Join(mainPanelCanvasGroup.DOFade(1f, 0.15f));

        seq.Play();
    }

    public void Hide(TweenCallback callback = null)
    {
        var seq = DOTween.Sequence().SetUpdate(true);

        seq.Append(overlay.DOFade(0f, 0.15f));
        seq.Join(mainPanelCanvasGroup.DOFade(0f, 0.15f));
        seq.Join(mainPanel.DOScale(Vector2.one * 0.9f, 0.15f));

        seq.AppendInterval(0.2f);
        // Both buttons get an exit call so neither keeps its hover state when the panel next
        // opens.
        confirmButton.ButtonEvent_OnButtonExit();
        denyButton.ButtonEvent_OnButtonExit();
        seq.Play().OnComplete(() =>
        {
            OnHideCallback(callback);
        });
    }

    /// <summary>
    /// Restores the shown alpha and scale, returns input focus to the parent list and re-enables
    /// its buttons before running the callback.
    /// </summary>
    private void OnHideCallback(TweenCallback callback)
    {
        mainPanel.localScale = Vector2.one;
        this.gameObject.SetActive(false);
        overlay.alpha = 0.8f;
        mainPanelCanvasGroup.alpha = 1f;
        mainPanel.localScale = Vector2.one;
        parent.inFocus = true;
        inFocus = false;
        parent.StartButtons();

        callback?.Invoke();
    }

    /// <summary>
    /// Shows the panel, copies the slot's date, quest title and icon into displaySave, and
    /// translates every string. The sub message is hidden when the untranslated string is empty, as
    /// on the load prompt. The callback is kept in confirmAction for OnConfirm.
    /// </summary>
    public void InitializeConfirmationPanel(UIButtonSaveSlot saveSlot, TweenCallback callback, string mainMessageString, string subMessageString = "", string confirmButtonString = "Yes", string denyButtonString = "No")
    {
        Show();
        displaySave.Initialize_SaveSlot(saveSlot.dateGUI.text, saveSlot.questTitleGUI.text, saveSlot.questIcon.sprite, null, null);

        mainMessage.text = WytchLocalize.TranslateAndAddToTerms(mainMessageString, "Menu", null);
        subMessage.gameObject.SetActive(true);
        subMessage.text = WytchLocalize.TranslateAndAddToTerms(subMessageString, "Menu", null);
        confirmButtonString = WytchLocalize.TranslateAndAddToTerms(confirmButtonString, "Menu", null);
        denyButtonString = WytchLocalize.TranslateAndAddToTerms(denyButtonString, "Menu", null);

        if (string.IsNullOrEmpty(subMessageString))
            subMessage.gameObject.SetActive(false);

        confirmAction = callback;

        confirmButton.Initialize_Confirm(confirmButtonString, OnConfirm, StopButtons);
        denyButton.Initialize_Confirm(denyButtonString, OnDeny, StopButtons);
    }

    /// <summary>
    /// Hides this panel, then the parent; confirmAction runs from the parent's hide completion, so
    /// the load, create or delete happens only after both are hidden.
    /// </summary>
    public void OnConfirm()
    {
        Hide(() =>
        {        
            parent.Hide(confirmAction);
        });
    }

    /// <summary>
    /// Hide hands focus back to the parent only when its fade completes, while the parent's
    /// selection is cleared at once.
    /// </summary>
    public void OnDeny()
    {
        Hide(null);
        parent.ReturnToPanel();
    }

    public void SetButtonSelection(int index)
    {
        promptSelectionGroup.ResetAllButtons();
        if (index != -1)
        {
            currentSelectionIndex = index;
            promptSelectionGroup.Buttons[currentSelectionIndex].OnButtonEnter();
        }
    }

    public void ButtonSetSelection(int index)
    {
        promptSelectionGroup.ResetAllButtons();
        currentSelectionIndex = index;
    }

    public void StopButtons()
    {
        promptSelectionGroup.EnableSelection(false);
    }

    private void ResetPanel()
    {
        mainMessage.text = "";
        subMessage.text = "";
    }
}
