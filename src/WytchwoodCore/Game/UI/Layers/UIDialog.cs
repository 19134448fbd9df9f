/*
 * Runs a single on-screen dialog at a time, line by line, and then offers the player a set of
 * responses. StartDialog runs the dialog's before-events and asks for DIALOG focus. GainFocus
 * slides the dialog box in, and when that tween finishes the first line starts. Update reveals
 * each line's characters over unscaled time, and the static Confirm, Cancel and option events
 * drive GoNext. GoNext advances the lines, builds the response buttons after the last line,
 * applies the chosen response and ends the dialog. The end tween calls OnReset and then
 * EndDialogue, which starts a queued dialog or hands focus back to the game. dialogCount is shared
 * by StartDialog and GoNext so that either one can tell when an event it ran has started another
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Coffee.UIExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MBEvents;

namespace Wytchwood
{
    /// <summary>
    /// Dialog layer driven by the four static events. Its state (current line, response list,
    /// portrait sides, reveal timer) lives on the instance that registered in Awake.
    /// </summary>
    public class UIDialog : UILayer
    {
        /// <summary>
        /// Set only by the first instance to run Awake; a later instance neither replaces it nor
        /// registers listeners.
        /// </summary>
        public static UIDialog Instance { get; private set; }

        /// <summary>
        /// Listeners are added in Awake. Previous and Next move the response highlight, Confirm
        /// finishes a reveal or advances, and Cancel picks an exit response.
        /// </summary>
        public static MBEvent Event_PreviousDialogueOption { get; } = new MBEvent();
        public static MBEvent Event_NextDialogueOption { get; } = new MBEvent();
        public static MBEvent Event_Confirm { get; } = new MBEvent();
        public static MBEvent Event_Cancel { get; } = new MBEvent();

        /// <summary>
        /// Supplies the display time for each character through GetTimeForCharacter, which
        /// AnimateText sums up.
        /// </summary>
        public DialogueSettings settings;

        public RectTransform TitleRect;
        public TextMeshProUGUI TitleText;

        public RectTransform ResponsePromptRect;
        public TextMeshProUGUI ResponsePromptText;

        public Image Overlay;

        public Image PortraitLeft;
        public Image PortraitLeft_Image;

        public Image PortraitRight;
        public Image PortraitRight_Image;

        /// <summary>
        /// Active and inactive references point at the left or right portrait. SwapActiveSide
        /// exchanges them, GainFocus resets the active side to left, and the inactive side stays
        /// null until the first swap.
        /// </summary>
        public Image activePortrait;
        public Image inactivePortrait;

        public Image activePortrait_Image;
        public Image inactivePortrait_Image;

        public GameObject DissolveMask;
        public GameObject DissolveMaskContainer;

        /// <summary>
        /// Anchored targets that a newly active portrait slides to in ShowPortait.
        /// </summary>
        public RectTransform PortraitRightGoal;
        public RectTransform PortraitLeftGoal;

        private Vector2 titlePosition;

        private Vector2 dialoguePosition;

        /// <summary>
        /// Captured in GainFocus. They are the start point of a portrait's slide-in and the target
        /// of HideAllPortrait.
        /// </summary>
        private Vector2 portraitPositionLeft;
        private Vector2 portraitPositionRight;

        private Vector2 activePortraitPosition;

        private Vector2 inactivePortraitPosition;
        /// <summary>
        /// Captured once in Awake and restored by OnReset, so every dialog starts with the
        /// portraits at their scene layout.
        /// </summary>
        private Vector2 inactivePortraitPositionLeft;
        private Vector2 inactivePortraitPositionRight;

        private Vector2 activeGoal;

        private Vector2 inactiveGoal;

        /// <summary>
        /// Makes sure ActivateResponses runs once per dialog; LoseFocus clears it.
        /// </summary>
        private bool responsesShown;

        public RectTransform DialogueBox;

        public GameObject SpellBook;

        public WytchQuestObjective FindYourGrimoireQuestObjective;

        public DialogResponseUI ResponseTemplate;
        /// <summary>
        /// Clones of ResponseTemplate for the current choice. Reset destroys them, and a non-empty
        /// list tells GoNext that a choice is pending.
        /// </summary>
        private List<DialogResponseUI> responses;

        public TextMeshProUGUI DialogText;

        public GameObject ContinuePrompt;

        /// <summary>
        /// True at the start and after EndDialog, so a dialog's first portrait slides in; later
        /// lines get a punch instead when the speaker title repeats.
        /// </summary>
        public bool newSpeaker = true;

        /// <summary>
        /// StartLine compares the previous line with the current one to decide whether the speaker
        /// changed.
        /// </summary>
        private DialogLine previousLine;
        private DialogLine currentLine;

        private WytchDialog dialog;

        /// <summary>
        /// Set by NewDialogue and consumed by EndDialogue after the box has hidden.
        /// </summary>
        private WytchDialog nextDialog;

        private double nextLetter = 0;

        private int letterIndex;

        /// <summary>
        /// While true, AnimateText grows the visible count and Confirm completes the line instead
        /// of advancing.
        /// </summary>
        private bool textRevealing;

        public float SpeedPrintout = 0.03f;

        /// <summary>
        /// Incremented on every StartDialog. A value higher than a snapshot taken earlier means
        /// some event started another dialog in between.
        /// </summary>
        private int dialogCount;

        private double startedLine;
        private int selectedResponseIndex;
        /// <summary>
        /// Line text with rich-text tags removed. Its length is the visible-character count at
        /// which the reveal ends.
        /// </summary>
        string dialogueTextRichTextStripped;

        /// <summary>
        /// Measured with Time.unscaledTime, so the reveal keeps going whatever Time.timeScale is
        /// set to.
        /// </summary>
        float startLineTime;
        float elapsedTime;


        public bool newDia;

        protected override void Awake()
        {
            // base.Awake runs first so the layer's own setup is done before this instance
            // registers.
            base.Awake();

            if (Instance == null)
            {
                Instance = this;

                Event_PreviousDialogueOption.AddListener(UIDialogEvent_PreviousDialogueOption);
                Event_NextDialogueOption.AddListener(UIDialogEvent_NextDialogueOption);
                Event_Confirm.AddListener(UIDialogEvent_Confirm);
                Event_Cancel.AddListener(UIDialogEvent_Cancel);

                responses = new List<DialogResponseUI>();

                // The left and right portraits' anchored positions here become the rest positions
                // that OnReset puts back.
                inactivePortraitPositionLeft = PortraitLeft.rectTransform.anchoredPosition;
                inactivePortraitPositionRight = PortraitRight.rectTransform.anchoredPosition;
            }
        }
        void DisplaySpellBook()
        {
            SpellBook.SetActive(true);
        }

        public void StartDialog(WytchDialog Dialog)
        {
            // Input is blocked before anything else, including the before-events.
            Engine.Instance.Event_BlockInput.Run();

            dialogCount++;

            // Reset destroys old response clones and nulls currentLine, so Confirm is ignored
            // until the first line of this dialog starts.
            Reset();

            if (!Dialog.Localize)
            {
                // A dialog not marked Localize is only logged; it still plays.
                Debug.LogError("Playing Dialog not set to Localized: " + Dialog.name);
            }

            // Snapshot taken after the increment. For example, the counter goes from 3 to 4 here;
            // if a before-event calls StartDialog it becomes 5, and since 5 > 4 this call steps
            // aside for the nested dialog.
            int dialogCountAtStart = dialogCount;

            foreach (WytchEvent r in Dialog.DoEventsBefore)
            {
                r.DoEvent(false);
            }

            if (dialogCount > dialogCountAtStart)
            {
                return;
            }

            // Stored only after the before-events, so a nested dialog started by those events
            // keeps ownership of the field.
            this.dialog = Dialog;

            // Lines do not start here. They start from the box slide-in that GainFocus triggers.
            UIManager.Instance.SetFocus(Focus.DIALOG);
        }

        /// Clears all the UI elements for the dialog system
        void Reset()
        {
            // Besides clearing the UI, this nulls currentLine, which StartLine has to read into
            // previousLine before calling it.
            foreach (DialogResponseUI r in responses)
            {
                Destroy(r.gameObject);
            }
            responses.Clear();

            currentLine = null;

            DialogText.text = "";
            ContinuePrompt.SetActive(false);
        }
        void StartLine(DialogLine line)
        {
            // Must be read before Reset, which clears currentLine.
            previousLine = currentLine;

            Reset();

            currentLine = line;

            Debug.Log("Dialog: " + currentLine.Line);

            // Has to come after currentLine is assigned, because the overlay color comes from this
            // line's blackOut flag.
            EnableBlackout(false);

            if (!string.IsNullOrEmpty(line.AudioEvent))
                WytchAudio.PostEvent(line.AudioEvent, gameObject);

            //SETUP SPEAKER AND DIALOG TEXT
            if (previousLine != null)
            {
                // Speakers are compared by their raw Title strings, so two consecutive lines with
                // the same or both-empty titles count as the same speaker. The first line of a
                // dialog has no previous line and keeps the current side.
                newSpeaker = previousLine.Title != currentLine.Title;

                if (newSpeaker)
                {
                    SwapActiveSide();
                }
            }

            // With no title but a portrait, the speaker name comes from the sprite name up to its
            // first underscore. For example, "oldWitch_happy" becomes "oldWitch" before the
            // StringE helpers format it.
            if (string.IsNullOrWhiteSpace(line.Title) && line.Portrait != null)
            {
                string nm = line.Portrait.name;

                if (nm.Contains("_")) nm = nm.Substring(0, nm.IndexOf("_"));
                TitleText.text = StringE.FirstLetterToUpper(StringE.VariableNameToDisplayString(nm));
            }
            else
            {
                string dia;
                // The title text is itself the lookup key in the "DialogTitle" table. English, or
                // a missing entry, shows the raw title.
                if (WytchLocalize.IsNotEnglish() && WytchLocalize.TryGetTranslate(line.Title, "DialogTitle", out dia))
                {
                    TitleText.text = dia;
                }
                else
                {
                    TitleText.text = line.Title;
                }
            }

            // A line without a portrait leaves the portrait images exactly as the previous line
            // left them.
            if (line.Portrait != null)
            {
                activePortrait_Image.sprite = line.Portrait;
                InitPortrait();
                ShowPortait();
            }

            // A blank line skips the reveal. The continue prompt appears at once over empty text,
            // since SetupLine never runs.
            if (string.IsNullOrWhiteSpace(line.Line))
            {
                FinishLineText();
                return;
            }

            SetupLine();
        }

        void EnableBlackout(bool setBlackout = false)
        {
            if (currentLine.blackOut)
            {
                // The tween uses unscaled update, and the color depends only on the current line's
                // blackOut flag.
                Overlay.DOColor(Color.black, 0.2f).SetUpdate(true);
            }
            else
            {
                Overlay.DOColor(Engine.Instance.UISettings.OverlayInteractionOnColor, 0.2f).SetUpdate(true);
            }
        }

        /// <summary>
        /// Reveals the rest of the current dialog line and shows the continue prompt
        /// </summary>
        void FinishLineText()
        {
            // Clearing the flag stops AnimateText and makes the next Confirm call GoNext;
            // int.MaxValue shows every character.
            textRevealing = false;
            DialogText.maxVisibleCharacters = int.MaxValue;
            ContinuePrompt.SetActive(true);
        }

        /// <summary>
        /// Sets up the possible response options for the player in a Dialog situation
        /// </summary>
        void ActivateResponses()
        {
            //HIDING DIALOG PARTS
            HideAllPortrait();
            TitleRect.gameObject.SetActive(false);
            DialogText.gameObject.SetActive(false);
            ResponsePromptRect.gameObject.SetActive(true);

            // The prompt's key is dialog name plus "_responsePrompt". A translation replaces the
            // prompt only when the language is not English.
            string response = dialog.ResponsePrompt;
            string responseResString = dialog.name + "_responsePrompt";
            string translationResponse;

            if (WytchLocalize.TryGetTranslate(responseResString, "Dialog", out translationResponse))
            {
                if (WytchLocalize.IsNotEnglish())
                {
                    response = translationResponse;
                }
            }
            else
            {
                Debug.Log("No translation for Prompt: " + responseResString);
            }

            ResponsePromptText.text = response;

            // The dissolve location tweens to 1 over 0.6 seconds, and then the container is
            // disabled. OnReset sets location back to 0 and re-enables the container.
            DissolveMask.SetActive(true);
            UIDissolve test = DissolveMask.GetComponent<UIDissolve>();

            DOTween.To(() => test.location, x => test.location = x, 1, 0.6f).SetUpdate(true).OnComplete(() =>
            {
                DissolveMaskContainer.SetActive(false);
            });

            //SHOWING RESPONSE CHOICES
            selectedResponseIndex = 0; //Start selection on the first option
            // index counts the buttons actually created, and skippedResponseCount counts the
            // responses that were dropped. Their sum always equals i, the response's position in
            // dialog.Responses.
            int index = 0;
            int skippedResponseCount = 0;

            for (int i = 0; i < dialog.Responses.Count; i++)
            {
                DialogResponse r = dialog.Responses[i];
                bool cantShow = false;

                if (!r.CanShowResponse())
                {
                    cantShow = true;
                }

                // A response that cannot show is dropped only when it has no NotShownMessage;
                // otherwise it becomes a disabled button.
                if (cantShow && string.IsNullOrWhiteSpace(r.NotShownMessage))
                {
                    skippedResponseCount++;
                    continue;
                }

                GameObject responseGO = Instantiate(ResponseTemplate.gameObject, ResponseTemplate.transform.parent);


                DialogResponseUI response_UI = responseGO.GetComponent<DialogResponseUI>();
                response_UI.index = index;

                index++;

                responses.Add(response_UI);

                responseGO.SetActive(true);

                response_UI.Response = r;
                response_UI.SetInteractable(true);

                //SETS RESPONSE TEXT and LOCALIZATION
                string translationString = r.Name;

                // Because index plus skipped equals i, the key number is the position in
                // dialog.Responses plus one. For example, if response 0 is skipped, response 1
                // gets button index 0 but the key "_response2".
                string resString = dialog.name + "_response" + (response_UI.index + 1 + skippedResponseCount);
                string translation;

                if (WytchLocalize.TryGetTranslate(resString, "Dialog", out translation))
                {
                    if (WytchLocalize.IsNotEnglish())
                    {
                        translationString = translation;
                    }
                }
                else
                {
                    Debug.Log("No translation for response: " + resString);
                }

                response_UI.Text.text = translationString;

                if (r.ResponseItem != null)
                {
                    // Building a button whose item has a Recipe component already fires AddRecipe,
                    // before any choice is made.
                    if (r.ResponseItem.GetComponent<Recipe>() != null)
                    {
                        Player.Instance.Event_AddRecipe.Run(r.ResponseItem.GetComponent<Recipe>());
                    }

                    response_UI.Icon.gameObject.SetActive(true);
                    response_UI.Icon.sprite = r.ResponseItem.Sprite;

                    response_UI.SetInteractable(true);

                    // The owned count is the sum over the hidden, main and tool inventories,
                    // matched by item name.
                    int invAmount = (InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.HiddenPlayerInventory, r.ResponseItem.name) + InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.Inventory, r.ResponseItem.name) + InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.PlayerToolInventory, r.ResponseItem.name));

                    // A quantity of 0 is written back as 1 on the response data itself, not only
                    // here.
                    if (r.ResponseItemQuantity == 0) r.ResponseItemQuantity = 1;
                    // For example, owning 2 with 5 required gives " 2/5". A required quantity of 1
                    // drops the label entirely.
                    string quantityLabel = " " + invAmount + "/" + r.ResponseItemQuantity;

                    string verb = r.ResponseItemVerb;
                    if (!string.IsNullOrEmpty(verb)) verb = verb + " ";

                    if (r.ResponseItemQuantity == 1) quantityLabel = "";

                    // The item text replaces the translated name. The button is greyed and
                    // disabled when the player owns fewer than the required quantity; GiveRecipe
                    // and other item types keep the translated text.
                    if (r.ResponseItemType == ResponseItemType.RequireItemConsume)
                    {
                        response_UI.Text.text = verb + r.ResponseItem.Entity.GetDisplayNameLocalized() + quantityLabel;

                        if (invAmount < r.ResponseItemQuantity)
                        {
                            response_UI.SetInteractable(false);
                            response_UI.Text.color = Color.gray;
                        }
                    }
                    else if (r.ResponseItemType == ResponseItemType.GiveItem)
                    {
                        if (invAmount < r.ResponseItemQuantity)
                        {
                            response_UI.SetInteractable(false);
                            response_UI.Text.text = verb + r.ResponseItem.Entity.GetDisplayNameLocalized() + quantityLabel;
                            response_UI.Text.color = Color.gray;
                        }
                        else
                        {
                            response_UI.Text.text = verb + r.ResponseItem.Entity.GetDisplayNameLocalized() + quantityLabel;
                        }
                    }
                }
                else
                {
                    response_UI.Icon.gameObject.SetActive(false);


                    // cantShow only affects responses without an item. Such a response shows its
                    // NotShownMessage and cannot be chosen.
                    if (cantShow)
                    {
                        response_UI.SetInteractable(false);
                        response_UI.Text.text = r.NotShownMessage;
                    }
                }
            }

            //Update
            UpdateResponseSelection();
        }

        /// <summary>
        /// Moves onto the next dialog line or ends the dialog
        /// </summary>
        void GoNext()
        {
            int i = dialog.DialogLines.IndexOf(currentLine);
            i += 1;

            // Once the last line is reached, the first Confirm shows the responses and stops.
            // currentLine stays on the last line, so the next Confirm comes back here with the
            // response list filled.
            if (i >= dialog.DialogLines.Count && responsesShown == false && dialog.Responses.Count > 0)
            {
                ActivateResponses();
                responsesShown = true;
                return;
            }

            //IF USER HAS CHOSEN
            if (responses.Count > 0)
            {
                // A negative selection means nothing is chosen, so the press is ignored.
                if (selectedResponseIndex < 0)
                {
                    return;
                }

                // A disabled option plays the cancel sound and keeps the choice open.
                if (responses[selectedResponseIndex].isInteractable == false)
                {
                    WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
                    return;
                }

                DialogResponse res = responses[selectedResponseIndex].Response;

                if (res.ResponseItem != null)
                {
                    if (res.ResponseItemType == ResponseItemType.GiveItem)
                    {
                        Vector3 responseStartPos = responses[selectedResponseIndex].Icon.transform.position;
                        Sprite responseItemSprite = responses[selectedResponseIndex].Icon.sprite;

                        // A copy of the template's icon is placed at the chosen option's icon
                        // position under the UIManager. Over 0.1 seconds it flies to the inventory
                        // icon, and StoreItemCallback then pops that icon and destroys the copy.
                        RectTransform itemIconToStore = ResponseTemplate.Icon.transform as RectTransform;

                        var itemRect = Instantiate(itemIconToStore, responseStartPos, new Quaternion(0, 0, 0, 0), UIManager.Instance.transform);
                        itemRect.GetComponent<Image>().sprite = responseItemSprite;

                        float movementDuration = 0.1f;
                        Vector3 movementGoal = UIGame.Instance.InventoryIcon.transform.position;

                        var movementSequence = DOTween.To(() => itemRect.transform.position, x => itemRect.transform.position = x, movementGoal, movementDuration).SetUpdate(true).SetEase(Ease.InQuad).
                        OnComplete(() =>
                        {
                            StoreItemCallback(itemRect.gameObject);
                        });

                        // Adds exactly one item, whatever ResponseItemQuantity says.
                        Engine.Instance.QuestSpecialEvents.AddItemToInventory(res.ResponseItem, 1);

                        UIGame.Instance.itemNotificationDisplay.AddNotification(res.ResponseItem);

                    }
                    else if (res.ResponseItemType == ResponseItemType.GiveRecipe)
                    {
                        Engine.Instance.QuestSpecialEvents.LearnRecipe(res.ResponseItem);
                    }
                    else if (res.ResponseItemType == ResponseItemType.RequireItemConsume)
                    {
                        // Removes the full required quantity that the button's availability check
                        // was based on.
                        Engine.Instance.QuestSpecialEvents.RemoveItemFromInventory(res.ResponseItem, res.ResponseItemQuantity);
                    }
                }

                //DO EVENT AFTER RESPONSE
                foreach (WytchEvent r in res.DoEvents)
                {
                    r.DoEvent(false);

                    if (r.StartDialog != null)
                    {
                        // Each event that carries a StartDialog overwrites the queue, so the last
                        // one wins. It plays after this dialog's hide tween reaches EndDialogue.
                        NewDialogue(r.StartDialog);
                    }
                }
            }

            //CHECK IF END OF DIALOG;
            i = dialog.DialogLines.IndexOf(currentLine);
            // Responses only exist after the last line, so a chosen response always reaches the
            // end branch below.
            i += 1;

            if (i >= dialog.DialogLines.Count)
            {
                WytchAudio.PostEvent("Play_sfx_ui_confirm", gameObject);

                int dialogCountAtStart = dialogCount;

                foreach (WytchEvent r in dialog.DoEventsAfter)
                {
                    r.DoEvent(false);
                }

                // Same check as in StartDialog. If an after-event started a new dialog, this
                // dialog does not hide itself.
                if (dialogCount > dialogCountAtStart)
                {
                    return;
                }

                // The hide tween then ends in OnReset and EndDialogue.
                EndDialog(false);
                return;
            }

            StartLine(dialog.DialogLines[i]);
        }

        protected void StoreItemCallback(GameObject itemCopy)
        {
            UIGame.Instance.PopInventoryIcon();
            // Destroys the copy that was made in GoNext.
            Destroy(itemCopy);
        }
        public void SetupLine()
        {
            //Dialog Coloring
            if (currentLine.nonDialog)
            {
                // Narration lines are shown in grey italics, and ordinary lines in white with
                // normal style.
                DialogText.color = new Color32(180, 180, 180, 255);
                DialogText.fontStyle = FontStyles.Italic;
            }
            else
            {
                DialogText.color = new Color32(255, 255, 255, 255);
                DialogText.fontStyle = FontStyles.Normal;
            }

            string dialogText = currentLine.Line;
            // The key is dialog name plus the 1-based line position; for example, the third line
            // of "intro" looks up "intro3".
            string resString = dialog.name + (dialog.DialogLines.IndexOf(currentLine) + 1);
            string translation;

            if (WytchLocalize.TryGetTranslate(resString, "Dialog", out translation))
            {
                if (WytchLocalize.IsNotEnglish())
                {
                    dialogText = translation;
                }
            }
            else
            {
                Debug.Log("No translation for line: " + resString);
            }

            DialogText.text = dialogText;
            // Tags such as "<b>" are removed so that the character count matches what TextMeshPro
            // counts as visible for maxVisibleCharacters.
            dialogueTextRichTextStripped = Regex.Replace(DialogText.text, "<.*?>", String.Empty);
            dialogueTextRichTextStripped.Replace("\n", "");
            letterIndex = 1;
            textRevealing = true;
            // The reveal starts from zero visible characters and from the current unscaled time.
            DialogText.maxVisibleCharacters = 0;

            startLineTime = Time.unscaledTime;
            elapsedTime = 0;
        }

        protected override void Update()
        {
            AnimateText();
        }
        void AnimateText()
        {
            if (!textRevealing) return;

            elapsedTime = (Time.unscaledTime - startLineTime);

            float timeToWrite = 0;
            int newWords = 0;
            string dialString = dialogueTextRichTextStripped;

            // The time slots of each character are added up in order until they pass the elapsed
            // time, and the character whose slot is running is counted as well. With 0.05 seconds
            // per character and 0.12 seconds elapsed, the sums 0.05, 0.10 and 0.15 give 3 visible
            // characters.
            for (int i = 0; i < dialString.Length; i++) //For each character that will be added to this message
            {
                char thisChar = dialString[i]; //Get the character

                newWords++;

                // Each slot is divided by the player's TextSpeed, so a speed of 2 halves every
                // character's time.
                timeToWrite += settings.GetTimeForCharacter(thisChar) * (1 / PreferencesManager.Data.TextSpeed); //Add the time character takes to display, based on settings

                if (timeToWrite > elapsedTime) break;
            }

            // At most one text tone plays per frame, and only when the visible count grew.
            if (DialogText.maxVisibleCharacters < newWords)
            {
                if (PreferencesManager.Data.DialogSounds)
                    WytchAudio.PostEvent("Play_sfx_ui_textTone", gameObject);
            }

            DialogText.maxVisibleCharacters = newWords;
            // Rebuilds the text mesh now so the new visible count shows this frame.
            DialogText.ForceMeshUpdate();

            // A line that is all tags strips down to length 0 and finishes on the first frame.
            if (newWords == dialogueTextRichTextStripped.Length)
            {
                FinishLineText();
            }
        }
        #region focus and visibility

        public override void GainFocus()
        {
            CursorManager.Instance.OnCursorExit();

            //SET DIALOG POSITIONS TO THIER CURRENT POSITION
            dialoguePosition = DialogueBox.anchoredPosition;
            portraitPositionLeft = PortraitLeft.rectTransform.anchoredPosition;
            portraitPositionRight = PortraitRight.rectTransform.anchoredPosition;

            // Each dialog starts with the left portrait as the active speaker.
            activePortrait = PortraitLeft;
            activePortrait_Image = PortraitLeft_Image;
            activePortraitPosition = portraitPositionLeft;

            activeGoal = PortraitLeftGoal.anchoredPosition;

            UIGame.Instance.Hide();

            Engine.Instance.Event_GamePaused.Run();
            RenderEvents.Instance.SendHighlightedObject.Run(null);
            Engine.Instance.Event_UnfocusCamera.Run(false);

            // Show hides the response template and the continue prompt; the title text is then
            // cleared and the box starts sliding in.
            Show();

            ShowTitle();
            ShowDialogueBox();

            // A dialog flagged startBlackedOut turns the overlay black at once instead of tweening
            // it.
            if (dialog.startBlackedOut)
            {
                Overlay.color = Color.black;
            }
            else
            {
                DOTween.To(() => Overlay.color, x => Overlay.color = x, Engine.Instance.UISettings.OverlayInteractionOnColor, 0.2f).SetUpdate(true);
            }

            Player.Instance.Event_OnInteractButtonUp.Run();
        }

        public override void LoseFocus()
        {
            base.LoseFocus();

            Hide();

            Engine.Instance.Event_FocusCamera.Run(false);

            // Cleared so the next dialog can show its responses.
            responsesShown = false;

            // Sprites are removed so the next dialog does not briefly show the old portraits.
            PortraitLeft_Image.sprite = null;
            PortraitRight_Image.sprite = null;

            DOTween.To(() => Overlay.color, x => Overlay.color = x, Engine.Instance.UISettings.OverlayInteractionOffColor, 0.2f).SetUpdate(true);
        }

        public override void Show()
        {
            base.Show();

            ResponseTemplate.gameObject.SetActive(false);

            ContinuePrompt.SetActive(false);
        }

        public override void Hide()
        {
            base.Hide();
        }

        #endregion
        #region Dialog UI manipulations
        void OnReset()
        {
            //SET DIALOG POSITIONS TO THIER CURRENT POSITION
            DialogueBox.anchoredPosition = dialoguePosition;
            // Portraits go back to the positions captured in Awake, not the ones from GainFocus.
            PortraitLeft.rectTransform.anchoredPosition = inactivePortraitPositionLeft;
            PortraitRight.rectTransform.anchoredPosition = inactivePortraitPositionRight;

            if (!TitleRect.gameObject.activeInHierarchy)
                TitleRect.gameObject.SetActive(true);

            if (!DialogText.gameObject.activeInHierarchy)
                DialogText.gameObject.SetActive(true);

            if (ResponsePromptRect.gameObject.activeInHierarchy)
                ResponsePromptRect.gameObject.SetActive(false);

            // Undoes ActivateResponses, putting the dissolve location back to 0 with its container
            // enabled.
            DissolveMaskContainer.SetActive(true);
            DissolveMask.SetActive(false);

            DissolveMask.GetComponent<UIDissolve>().location = 0;

            base.Hide();

            // Called last, after the layer is hidden, because it may start the queued dialog right
            // away.
            EndDialogue();
        }

        void ShowTitle()
        {
            // Only clears the text; each line sets its own title in StartLine.
            TitleText.text = string.Empty;
        }

        void InitPortrait()
        {
            // Both images are set to clear, and ShowPortait sets them white within the same
            // StartLine call.
            activePortrait.color = Color.clear;
            activePortrait_Image.color = Color.clear;
        }

        void ShowPortait()
        {
            activePortrait.color = Color.white;
            activePortrait_Image.color = Color.white;

            if (activePortrait_Image == PortraitLeft_Image)
            {
                // The left image is mirrored horizontally with an X scale of -1; the right one
                // keeps normal scale.
                activePortrait_Image.rectTransform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                activePortrait_Image.rectTransform.localScale = new Vector3(1, 1, 1);
            }

            // When the same speaker continues, the portrait gets an upward punch of 20 units over
            // 0.15 seconds. A new speaker instead snaps to its start position and slides to its
            // goal.
            if (newSpeaker == false)
            {
                DOTween.Punch(() => activePortrait.rectTransform.anchoredPosition, x => activePortrait.rectTransform.anchoredPosition = x, Vector2.up * 20, 0.15f, 10, 1).SetUpdate(UpdateType.Late, true).SetEase(Ease.OutBack);
            }
            else
            {
                activePortrait.rectTransform.anchoredPosition = activePortraitPosition;
                DOTween.To(() => activePortrait.rectTransform.anchoredPosition, x => activePortrait.rectTransform.anchoredPosition = x, activeGoal, 0.15f).SetUpdate(UpdateType.Late, true).SetEase(Ease.OutBack);
            }
        }

        void ShowDialogueBox()
        {
            DialogueBox.gameObject.SetActive(true);

            // The box starts at y -300, waits 0.2 seconds, then slides to y 40 over 0.15 seconds.
            // StartDialogue runs only when the sequence completes.
            DialogueBox.anchoredPosition = new Vector2(0, -300);
            Vector2 toPosition = new Vector2(0, 40);

            Sequence s = DOTween.Sequence().SetUpdate(true).OnComplete(StartDialogue);
            s.AppendInterval(0.2f);
            s.Append(DialogueBox.DOAnchorPos(toPosition, 0.15f).SetEase(Ease.OutBack));
            s.Play();
        }

        void HideTitle()
        {
        }

        void HidePortrait()
        {
            activePortrait.color = Color.clear;
            activePortrait_Image.color = Color.clear;

            if (!activePortrait_Image.gameObject.activeInHierarchy) return;

            // Slides the active portrait right by its own width.
            Vector2 offScreenPosition = new Vector2(activePortrait.rectTransform.anchoredPosition.x + activePortrait.rectTransform.rect.width, activePortrait.rectTransform.anchoredPosition.y);
            DOTween.To(() => activePortrait.rectTransform.anchoredPosition, x => activePortrait.rectTransform.anchoredPosition = x, offScreenPosition, 0.15f).SetUpdate(true).SetEase(Ease.InBack);
        }
        void HideAllPortrait()
        {
            // An inactive left image returns early, so the right portrait is not moved either.
            if (!PortraitLeft_Image.gameObject.activeInHierarchy) return;
            Vector2 offScreenPosition = portraitPositionLeft;
            DOTween.To(() => PortraitLeft.rectTransform.anchoredPosition, x => PortraitLeft.rectTransform.anchoredPosition = x, offScreenPosition, 0.15f).SetUpdate(true).SetEase(Ease.InBack);

            if (!PortraitRight_Image.gameObject.activeInHierarchy) return;
            offScreenPosition = portraitPositionRight;
            DOTween.To(() => PortraitRight.rectTransform.anchoredPosition, x => PortraitRight.rectTransform.anchoredPosition = x, offScreenPosition, 0.15f).SetUpdate(true).SetEase(Ease.InBack);
        }

        void HideDialogueBox()
        {
            // After a 0.2 second delay the box drops 100 units below its captured position, and
            // OnReset then runs.
            DOTween.To(() => DialogueBox.anchoredPosition, x => DialogueBox.anchoredPosition = x, dialoguePosition + Vector2.down * 100, 0.15f).SetDelay(0.2f).OnComplete(OnReset).SetUpdate(true).SetEase(Ease.InBack);
        }

        void SwapActiveSide()
        {
            if (activePortrait == PortraitLeft)
            {
                activePortrait = PortraitRight;
                activePortrait_Image = PortraitRight_Image;
                activePortraitPosition = portraitPositionRight;
                activeGoal = PortraitRightGoal.anchoredPosition;

                inactivePortrait = PortraitLeft;
                inactivePortrait_Image = PortraitLeft_Image;
                inactivePortraitPosition = portraitPositionLeft;
                inactiveGoal = PortraitLeftGoal.anchoredPosition;
            }
            else
            {
                activePortrait = PortraitLeft;
                activePortrait_Image = PortraitLeft_Image;
                activePortraitPosition = portraitPositionLeft;
                activeGoal = PortraitLeftGoal.anchoredPosition;

                inactivePortrait = PortraitRight;
                inactivePortrait_Image = PortraitRight_Image;
                inactivePortraitPosition = portraitPositionRight;
                inactiveGoal = PortraitRightGoal.anchoredPosition;
            }

            // The new speaker is shown in full white and the other portrait is dimmed to half
            // grey; EndDialog restores both to white.
            activePortrait.color = Color.white;
            activePortrait_Image.color = Color.white;

            inactivePortrait.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            inactivePortrait_Image.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        #region start and stopping dialogue stuffs
        /// <summary>
        /// Kicks off the Dialog system based on what DialogContent has been given to the UI
        /// </summary>
        public void StartDialogue()
        {
            // Assumes DialogLines has at least one entry.
            StartLine(dialog.DialogLines[0]);
        }

        /// <summary>
        ///  Starts the queued dialog if there is one, otherwise returns focus to the game
        /// </summary>
        public void EndDialogue()
        {
            // The queued dialog goes through StartDialog like any other dialog; with nothing
            // queued, focus goes back to GAME.
            if (nextDialog)
            {
                StartDialog(nextDialog);
                nextDialog = null;
            }
            else
            {
                UIManager.Instance.SetFocus(Focus.GAME);
            }
        }

        /// <summary>
        /// Queue up the next dialog, played after current dialog is hidden
        /// </summary>
        public void NewDialogue(WytchDialog next)
        {
            // Only one dialog can be queued, so a later call replaces an earlier one.
            nextDialog = next;
        }

        /// <summary>
        /// Hides all UI for the dialog
        /// </summary>
        void EndDialog(bool newDialogue)
        {
            HideTitle();
            HideAllPortrait();
            HideDialogueBox();

            // With the current line nulled, Confirm is ignored while the box hides.
            currentLine = null;
            startedLine = 0;
            // Makes the next dialog's first portrait slide in rather than punch.
            newSpeaker = true;

            if (activePortrait != null)
            {
                activePortrait.color = Color.white;
                activePortrait_Image.color = Color.white;
            }

            if (inactivePortrait != null)
            {
                inactivePortrait.color = Color.white;
                inactivePortrait_Image.color = Color.white;
            }
        }

        #endregion
        #endregion

        #region button events and responses

        void UIDialogEvent_PreviousDialogueOption()
        {
            // The index is clamped at 0. The sound and the highlight refresh only happen when the
            // selection actually moved.
            selectedResponseIndex--;

            if (selectedResponseIndex < 0)
            {
                selectedResponseIndex = 0;
            }
            else
            {
                WytchAudio.PlayUINavSound(gameObject);
                UpdateResponseSelection();
            }
        }

        void UIDialogEvent_NextDialogueOption()
        {
            selectedResponseIndex++;

            // With an empty response list the index clamps to -1, which GoNext treats as no
            // selection; ActivateResponses resets it to 0.
            if (selectedResponseIndex > responses.Count - 1)
            {
                selectedResponseIndex = responses.Count - 1;
            }
            else
            {
                WytchAudio.PlayUINavSound(gameObject);
                UpdateResponseSelection();
            }
        }

        void UpdateResponseSelection()
        {
            for (int i = 0; i < responses.Count; i++)
            {
                if (selectedResponseIndex == i)
                {
                    responses[i].SetHighlight(true);
                }
                else
                {
                    responses[i].SetHighlight(false);
                }
            }
        }

        public void UpdateResponseSelectionFromMouse(int index)
        {
            // The index is used exactly as given, so it has to match a button's position in
            // responses, as set in ActivateResponses.
            selectedResponseIndex = index;
            UpdateResponseSelection();
        }

        void UIDialogEvent_Cancel()
        {
            // When responses are open, the first ExitOption is selected and confirmed through
            // GoNext. If there is none, Cancel does nothing.
            if (responses.Count > 0)
            {
                for (int i = 0; i < responses.Count; i++)
                {
                    if (responses[i].Response.ExitOption)
                    {
                        selectedResponseIndex = i;
                        GoNext();
                        return;
                    }
                }
            }
            else
            {
                // Without responses, Cancel behaves exactly like Confirm.
                UIDialogEvent_Confirm();
            }
        }

        void UIDialogEvent_Confirm()
        {
            // Ignored before the box finishes sliding in, after the dialog ends, and between Reset
            // and the next line.
            if (currentLine == null) return;

            // The first press completes the reveal, and the next one advances.
            if (textRevealing) //IF USER WANTS TO SEE FULL LINE FIRST
            {
                WytchAudio.PlayUINavSound(gameObject);
                FinishLineText();
            }
            else //IF USER WANTS TO GO NEXT
            {
                GoNext();
            }
        }
        #endregion

        void UIInteractionEvent_UpdateTitle(string title)
        {
            // The next StartLine overwrites this title.
            TitleText.text = title;
        }
    }
}
