/*
 * Drives a software cursor drawn on a canvas in place of the OS pointer. Each frame it shows that
 * cursor only while the input mode is keyboard and mouse, and hides the system pointer, unless
 * ShowSystemCursor or the feedback form flag pauses this. OnScreenPositionChanged maps screen
 * positions onto the cursor canvas and stores them in static fields that GetCursorPosition reads.
 * The hover and press handlers animate the graphic with DOTween sequences that ignore time scale.
 * IsMouseOverUI raycasts through the player's graphic raycaster to find interactive canvas groups.
 */
using System.Collections.Generic;
using DG.Tweening;
using Rewired.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Wytchwood;

/// <summary>
/// Wrapper around rewired's cursor component
/// </summary>
public class CursorManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; later instances leave it unchanged.
    /// </summary>
    public static CursorManager Instance;
    public PlayerMouse playerMouse;

    bool showSystemCursor = false;

    public RectTransform cursor;
    public RectTransform cursorGraphic;
    public RectTransform CursorCanvas;
    public Image cursorImage;

    static Vector2 lastCursorPosition;
    /// <summary>
    /// Holds the raw screen-space position, not the canvas position, and stays at zero until
    /// OnScreenPositionChanged first runs.
    /// </summary>
    static Vector2 cursorPosition;


    bool cursorActive;
    public bool CursorActive { get { return cursorActive; }}

    /// <summary>
    /// Reused by IsMouseOverUI, which clears it before each raycast, so repeated checks allocate no
    /// new list.
    /// </summary>
    private static List<RaycastResult> raycastResults = new List<RaycastResult>();
    private static PointerEventData eventData = new PointerEventData(EventSystem.current);

    public Color color1;
    public Color color2;

    public bool feedbackFormOpen = false;

    public void Awake()
    {
        playerMouse = GetComponent<PlayerMouse>();
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void Start()
    {
        SetCursorActive(PlayerInput.CurrentInputMode == InputMode.KeyboardMouse);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = false;
    }

    public void Update()
    {
        // While either flag is set, the input-mode sync and pointer hiding below are skipped, so
        // the system pointer can stay visible.
        if(feedbackFormOpen || showSystemCursor)
        {
            return;
        }

        if (cursorActive)
        {
            if (PlayerInput.CurrentInputMode != InputMode.KeyboardMouse)
            {
                SetCursorActive(false);
            }
        }
        else if (PlayerInput.CurrentInputMode == InputMode.KeyboardMouse)
        {
            SetCursorActive(true);
        }

        // Hides the OS pointer again if anything else made it visible.
        if(Cursor.visible)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = false;
        }
    }

    public static Vector2 GetCursorPosition()
    {
        return cursorPosition;
    }

    public void ShowSystemCursor(bool show)
    {
        showSystemCursor = show;
        Cursor.visible = show;
        // Showing the system pointer hides the software cursor, and hiding it brings the software
        // cursor back.
        SetCursorActive(!show);
    }

    public void PrintUIElementMouseIsOver()
    {
        //Setup the eventData with the mouse position
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;
        //Check what the event sees thats under the mouse
        List<RaycastResult> list = new List<RaycastResult>();
        Player.Instance.PlayerInput.graphicRaycaster.Raycast(eventData, list);
        //See what the raycast found
        if (list.Count == 0)
        { Debug.Log("Nothing"); return; }
        // Returns after the first hit, so only the first raycast result's name is logged.
        foreach (var item in list)
        {
            //Print object name
            Debug.Log(item.gameObject.name);
            return;
        }
    }

    public bool IsMouseOverUI()
    {
        if(PlayerInput.CurrentInputMode.IsTouchOrMouse())
        {
            if(eventData == null)
            {
                eventData = new PointerEventData(EventSystem.current);
            }
            eventData.position = Input.mousePosition;
            raycastResults.Clear();
            Player.Instance.PlayerInput.graphicRaycaster.Raycast(eventData, raycastResults);
            foreach (var item in raycastResults)
            {
                if (item.isValid)
                {
                    // A hit counts only if its own GameObject has a CanvasGroup that both blocks
                    // raycasts and is interactable. Graphics without such a component on
                    // themselves are ignored.
                    item.gameObject.TryGetComponent<CanvasGroup>(out CanvasGroup cg);
                    if (cg != null && cg.blocksRaycasts && cg.interactable)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void SetCursorActive(bool active)
    {
        cursorActive = active;
        cursor.gameObject.SetActive(active);
    }

    Sequence CursorDown;
    Sequence CursorUp;
    Sequence CursorOver;
    
    public void OnCursorEnter()
    {
        cursorGraphic.anchoredPosition = Vector2.zero;
        cursor.rotation = Quaternion.Euler(0, 0, 10);
            cursorImage.color = color1;
            // Kills any running hover loop first so that repeated enters do not stack loops.
            CursorOver.Kill();
            CursorOver = DOTween.Sequence().SetUpdate(true);
            CursorOver.Append(cursorGraphic.DOAnchorPosX(3.4f, 0.3f));
            CursorOver.Join(cursorGraphic.DOAnchorPosY(-9.4f, 0.3f));
            // With infinite yoyo loops the graphic bobs between the origin and (3.4, -9.4), taking
            // 0.3 s each way, until OnCursorExit kills it.
            CursorOver.Play().SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }
    public void OnCursorExit()
    {
        CursorOver.Kill();
        cursorGraphic.anchoredPosition = Vector2.zero;
        cursor.rotation = Quaternion.Euler(0, 0, 0);
            cursorImage.color = color2;
    }

    public void OnCursorDown()
    {
        // Stopping both press and release tweens keeps a half-finished one from fighting the new
        // scale. A press shrinks the graphic to 0.8 over 0.1 s, and a release restores 1.
        CursorDown.Kill();
        CursorUp.Kill();
        CursorDown = DOTween.Sequence().SetUpdate(true);
        CursorDown.Append(cursorGraphic.DOScale(Vector2.one * 0.8f, 0.1f));
        CursorDown.Play();
    }

    public void OnCursorUp()
    {
        CursorDown.Kill();
        CursorUp.Kill();
        CursorUp = DOTween.Sequence().SetUpdate(true);
        CursorUp.Append(cursorGraphic.DOScale(Vector2.one, 0.1f));
        CursorUp.Play();
    }

    public void OnScreenPositionChanged(UnityEngine.Vector2 screenPosition)
    {
        var canvasRect = CursorCanvas;
        var r = canvasRect.rect;
        Vector2 v2 = Camera.main.ScreenToViewportPoint(screenPosition);
        // The viewport fraction is scaled by the canvas size and shifted by its pivot. For
        // example, viewport (0.5, 0.5) on a 1920x1080 canvas with a centred pivot gives (960 -
        // 960, 540 - 540) = (0, 0).
        Vector2 point = new Vector2(v2.x * r.width - canvasRect.pivot.x * r.width, v2.y * r.height - canvasRect.pivot.y * r.height);
        cursor.anchoredPosition = point;

        lastCursorPosition = cursorPosition;
        cursorPosition = screenPosition;
    }
}
