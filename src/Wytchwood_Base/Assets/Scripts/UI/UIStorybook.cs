/*
 * Plays a paged storybook over the paused game: it fades in, types each paragraph out character by
 * character, dissolves page images in and out, then fades out and gives focus back to the game.
 * StartStorybookSequence loads page 0 and requests storybook focus; GainFocus pauses the game and
 * runs the intro, which starts the first paragraph when it completes. Confirm input arrives
 * through the static Event_Confirm, and NextPage steps through the shared pageIndex,
 * paragraphIndex, charCount and endPage state. Hide clears that state and runs the sequence's
 * after-events.
 */
using Coffee.UIExtensions;
using DG.Tweening;
using MBEvents;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
    public class UIStorybook : UILayer
    {
        public Image BackgroundFade;
        public Image ForegroundFade;

        public RectTransform Storybook;
        Vector2 storybookPos;

        public TextMeshProUGUI displayText;
        public Image displayImage;
        private UIDissolve displayImageDissolve;
        public Image TextCover;
        private UIDissolve TextCoverDissolve;

        public WytchStorybook currentSequence;
        int pageIndex;
        int paragraphIndex;

        public int maxVisibleCharacters;
        /// <summary>
        /// Holds the running end offset of each paragraph in the joined page text; for paragraphs
        /// "Hi" and "Yo", each followed by two newlines, it is [4, 8].
        /// </summary>
        public List<int> charCount;
        public bool revealing;
        public bool playingIntro;

        /// <summary>
        /// currentMaxCharCount is the reveal target for the current paragraph, taken from its
        /// charCount entry. currentCharCount is reset only per page, so each paragraph continues
        /// from where the previous one stopped.
        /// </summary>
        public int currentMaxCharCount;
        public int currentCharCount;

        /// <summary>
        /// Set while the end-of-page or outro tweens run, so confirm input is ignored. GainFocus
        /// and AutoNextPage clear it.
        /// </summary>
        public bool noInput;

        Coroutine revealTextCoroutine;
        Sequence introSequence;

        public static UIStorybook Instance { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            // Only the first instance registers the static listeners and caches the book's resting
            // position, which the intro and outro move it back to.
            if ( Instance == null )
            {
                Instance = this;

                Event_Confirm.AddListener( UIDialogEvent_Confirm );
                Event_Cancel.AddListener( UIDialogEvent_Cancel );
                storybookPos = Storybook.anchoredPosition;

                displayImageDissolve = displayImage.GetComponent<UIDissolve>();
                TextCoverDissolve = TextCover.GetComponent<UIDissolve>();
            }
        }
        void Start()
        {

        }

        public override void GainFocus()
        {
            base.GainFocus();
            Engine.Instance.Event_GamePaused.Run();
            RenderEvents.Instance.SendHighlightedObject.Run( null );
            Engine.Instance.Event_UnfocusCamera.Run();
            UIGame.Instance.Hide();

            noInput = false;

            Show();
        }
        public override void LoseFocus()
        {
            base.LoseFocus();
            Hide();
        }

        public void StartStorybookSequence( WytchStorybook sequence )
        {
            currentSequence = sequence;
            // A null sequence returns before any state or focus changes.
            if ( !currentSequence )
                return;
            SetUpPage( 0 );
            HideText( 0 );
            UIManager.Instance.SetFocus( Focus.STORYBOOK );
        }
        /// <summary>
        /// Joins the page's trimmed paragraphs into one text with nothing visible yet and resets
        /// the image dissolve to 1. It uses its parameter, not the pageIndex field, which NextPage
        /// keeps in step.
        /// </summary>
        public void SetUpPage( int pageIndex )
        {
            charCount.Clear();
            charCount = new List<int>();
            var paragraphs = new List<string>();
            string fullPageText = "";
            foreach ( var paragraph in currentSequence.Pages[pageIndex].paragraphs )
            {
                var text = paragraph.Text.Trim( new[] { ' ', '\n', '\r' } );
                text += "\n\n";
                paragraphs.Add( text );
                // GetTotalCharacters reads the last entry added, so each entry is a running end
                // offset rather than the paragraph's own length.
                charCount.Add( text.Length + GetTotalCharacters() );
            }
            foreach ( var paragraph in paragraphs )
            {
                fullPageText += paragraph;
            }
            displayText.text = fullPageText;
            displayText.maxVisibleCharacters = 0;
            currentCharCount = 0;
            displayImage.sprite = currentSequence.Pages[pageIndex].image;
            displayImageDissolve.width = 1;
            displayImageDissolve.location = 1;

        }
        public void SetUpParagraph( int paragraphIndex = 0 )
        {
            currentMaxCharCount = charCount[paragraphIndex];
            revealTextCoroutine = StartCoroutine( RevealText() );
            revealing = true;
        }

        /// <summary>
        /// After each increment, index currentCharCount - 2 is the character just made visible
        /// (clamped to 0 on the first step), so the pause that follows depends on that character.
        /// </summary>
        public IEnumerator RevealText()
        {
            displayText.ForceMeshUpdate();
            while ( currentCharCount < currentMaxCharCount )
            {
                displayText.maxVisibleCharacters = currentCharCount;
                currentCharCount++;
                yield return new WaitForSecondsRealtime( Engine.Instance.StorybookSettings.GetTimeForCharacter( displayText.text[Mathf.Clamp( currentCharCount - 2, 0, currentMaxCharCount - 1 )] ) );
            }
            displayText.maxVisibleCharacters = currentMaxCharCount;
            revealing = false;
            yield return null;
        }
        public void RevealImage( float progress )
        {
            displayImageDissolve.width = progress;
            displayImageDissolve.location = progress;

        }
        public void HideText( float progress )
        {
            TextCoverDissolve.location = 1 - progress;
        }
        public void AutocompleteText()
        {
            // The next confirm then advances, because revealing is false.
            StopCoroutine( revealTextCoroutine );
            currentCharCount = currentMaxCharCount;
            displayText.maxVisibleCharacters = currentMaxCharCount;
            revealing = false;
        }
        public int GetTotalCharacters()
        {
            var total = 0;
            if ( charCount.Count > 0 )
            {
                total += charCount[charCount.Count - 1];
            }
            return total;
        }

        bool endPage = true;
        /// <summary>
        /// Advances to the next paragraph while one remains on the page. At a page's last
        /// paragraph, endPage toggles between two steps: the first runs EndPage, whose tween
        /// completion calls back here, and the second loads and starts the next page. On the last
        /// page the second step runs EndSequence instead.
        /// </summary>
        public void NextPage()
        {
            if ( paragraphIndex < currentSequence.Pages[pageIndex].paragraphs.Count - 1 )
            {
                ++paragraphIndex;
                SetUpParagraph( paragraphIndex );
            }
            else if ( pageIndex < currentSequence.Pages.Count - 1 )
            {
                if ( endPage )
                {
                    EndPage();
                    endPage = false;
                }
                else
                {
                    HideText( 0 );
                    ++pageIndex;
                    SetUpPage( pageIndex );
                    // paragraphIndex is reset before StartPage, which reveals from it.
                    paragraphIndex = 0;
                    StartPage();
                    endPage = true;
                }
            }
            else
            {
                if ( endPage )
                {
                    EndPage();
                    endPage = false;

                }
                else
                {
                    EndSequence();
                    endPage = true;

                }
            }

        }
        /// <summary>
        /// Runs the finished sequence's after-events before clearing it, so currentSequence must be
        /// set whenever Hide runs.
        /// </summary>
        public void ResetSequence()
        {
            foreach ( var evt in currentSequence.DoEventsAfter )
            {
                evt.DoEvent();
            }
            currentSequence = null;
            charCount.Clear();
            pageIndex = 0;
            paragraphIndex = 0;
            displayImage.sprite = null;
            displayText.text = "";
        }
        /// <summary>
        /// Runs on unscaled time. The background fades over half the intro time, the foreground
        /// snaps opaque while the book jumps from below the screen to its resting position, and
        /// then the foreground clears as the book straightens and scales up. StartPage runs when it
        /// completes.
        /// </summary>
        public override void Show()
        {
            base.Show();
            playingIntro = true;
            var introTime = Engine.Instance.StorybookSettings.IntroDuration;
            Storybook.localScale = Vector3.one * 0.8f;
            Storybook.anchoredPosition = Vector2.down * 3000;
            Storybook.localRotation = Quaternion.Euler( 0, 0, 10 );

            BackgroundFade.color = Color.clear;
            ForegroundFade.color = Color.clear;
            introSequence = DOTween.Sequence().SetUpdate( true );
            introSequence
                .Append( BackgroundFade.DOFade( 1, introTime * 0.5f ) )
                .Append( ForegroundFade.DOFade( 1, 0 ) )
                .Append( Storybook.DOAnchorPos( storybookPos, 0 ) )
                .Append( ForegroundFade.DOFade( 0, introTime * 0.5f ) )
                .Join( Storybook.DORotate( Vector3.zero, introTime * 0.5f ) )

                .Join( Storybook.DOScale( Vector3.one, introTime * 0.5f ) )
                .Play().OnComplete( StartPage );
        }
        private void SkipIntro()
        {
            // Kill does not fire OnComplete, so the final intro state is set here and StartPage is
            // called directly.
            introSequence.Kill();
            BackgroundFade.color = Color.black;
            ForegroundFade.color = Color.clear;
            Storybook.anchoredPosition = storybookPos;
            Storybook.rotation = Quaternion.Euler( Vector2.zero );
            Storybook.localScale = Vector2.one;
            StartPage();
        }
        public void StartPage()
        {
            playingIntro = false;
            SetUpParagraph( paragraphIndex );
            var revealDuration = Engine.Instance.StorybookSettings.ImageRevealDuration;
            // Tweens the dissolve from 1 to 0, starting from the state SetUpPage left it in.
            // EndPage runs it back from 0 to 1.
            DOVirtual.Float( 1f, 0f, revealDuration, RevealImage ).SetUpdate( true );
        }
        /// <summary>
        /// Completion re-enables input and calls NextPage again to do the second half of the page
        /// turn.
        /// </summary>
        public void EndPage()
        {
            noInput = true;
            var revealDuration = Engine.Instance.StorybookSettings.ImageHideDuration;
            DOVirtual.Float( 0, 1, revealDuration, HideText ).SetUpdate( true );
            DOVirtual.Float( 0, 1, revealDuration, RevealImage ).SetUpdate( true ).OnComplete( AutoNextPage );
        }
        void AutoNextPage()
        {
            AllowInput();
            NextPage();
        }
        public void AllowInput()
        {
            noInput = false;
        }

        public void ResetText()
        {
        }
        /// <summary>
        /// Runs on unscaled time. The book shrinks while the foreground darkens, then the book
        /// jumps off-screen and the background snaps opaque before fading out over 0.2 s. noInput
        /// stays set until the next GainFocus.
        /// </summary>
        public void EndSequence()
        {
            noInput = true;
            var outroTime = Engine.Instance.StorybookSettings.OutroDuration;
            var outroSequence = DOTween.Sequence().SetUpdate( true );
            outroSequence
                .Append( ForegroundFade.DOFade( 1, outroTime * 0.6f ) )
                .Join( Storybook.DOScale( Vector3.one * 0.8f, outroTime * 0.6f ) )
                .Append( Storybook.DOAnchorPosY( 3000, 0 ) )
                .Append( BackgroundFade.DOFade( 1, 0 ) )
                .Append( ForegroundFade.DOFade( 0, 0f ) )
                .Append( BackgroundFade.DOFade( 0, 0.2f ) )

                .Play().OnComplete( EndSequenceComplete );
        }
        public void EndSequenceComplete()
        {
            Storybook.anchoredPosition = storybookPos;
            Storybook.localRotation = Quaternion.Euler( 0, 0, 0 );
            Engine.Instance.Event_GameUnpaused.Run();
            Engine.Instance.Event_FocusCamera.Run();
            UIManager.Instance.SetFocus( Focus.GAME );
        }
        public override void Hide()
        {
            base.Hide();
            ResetSequence();
        }
        public static MBEvent Event_Confirm { get; } = new MBEvent();
        public static MBEvent Event_Cancel { get; } = new MBEvent();

        /// <summary>
        /// Order of precedence: ignore input while noInput is set, otherwise skip the intro,
        /// otherwise finish the paragraph being typed, otherwise advance.
        /// </summary>
        public void UIDialogEvent_Confirm()
        {
            if ( noInput )
                return;
            if ( playingIntro )
                SkipIntro();
            else if ( revealing )
                AutocompleteText();
            else
                NextPage();
        }
        public void UIDialogEvent_Cancel()
        {
        }
    }
}
