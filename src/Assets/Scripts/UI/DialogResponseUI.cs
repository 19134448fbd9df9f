/*
 * Each dialog response entry reports mouse hover to UIDialog using its index and drives the cursor
 * feedback. Entering passes the entry's index, and leaving passes -1. SetInteractable dims the
 * entry to half alpha and decides whether entering also calls the cursor-enter hook. The click,
 * down and up handlers do nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Wytchwood;

[System.Serializable]
public class OnEnter : UnityEngine.Events.UnityEvent<string>{}
[System.Serializable]
public class OnSelect : UnityEngine.Events.UnityEvent<string> {}
[System.Serializable]
public class OnExit : UnityEngine.Events.UnityEvent<string> {}

public class DialogResponseUI : MonoBehaviour, IPointerDownHandler
    , IEventSystemHandler
    , IPointerUpHandler
    , IPointerEnterHandler
    , IPointerExitHandler
    , IPointerClickHandler
{
  public int index;
  public TextMeshProUGUI Text;
  public Image Icon;
  public GameObject Highlighted;

  public CanvasGroup CanvasGroup;
  public bool isInteractable;

  [System.NonSerialized]
  public DialogResponse Response;

  private void Awake()
  {
    // This overwrites any CanvasGroup assigned in the Inspector. SetInteractable depends on it
    // being present on this object.
    CanvasGroup = GetComponent<CanvasGroup>();
  }

  public void SetHighlight(bool highlight)
  {
    Highlighted.SetActive(highlight);
  }

  public void SetInteractable(bool interactable)
  {
    isInteractable = interactable;
    CanvasGroup.alpha = interactable ? 1 : .5f;
  }

  public void OnPointerClick(PointerEventData eventData)
  {
  }

  public void OnPointerDown(PointerEventData eventData)
  {
  }

  public void OnPointerEnter(PointerEventData eventData)
  {
    UIDialog.Instance.UpdateResponseSelectionFromMouse(index);
    // Hover selection is updated even for non-interactable entries; only the cursor change is
    // gated.
    if(isInteractable)
      CursorManager.Instance.OnCursorEnter();
  }

  public void OnPointerExit(PointerEventData eventData)
  {
    UIDialog.Instance.UpdateResponseSelectionFromMouse(-1);
    // Unlike enter, exit calls OnCursorExit whether or not the entry is interactable.
    CursorManager.Instance.OnCursorExit();
  }

  public void OnPointerUp(PointerEventData eventData)
  {
  }
}
