/*
 * Shows or hides a button and a game object by comparing the player's input mode with one
 * configured mode. Awake subscribes to mode changes, and Start applies the current mode once, so
 * the initial state is right before any change fires.
 */
using MBEvents;
using UnityEngine;
using Wytchwood;

/// <summary>
/// 06/09/23 Created.
/// 
/// Disables a ui button or game object based on input mode.
/// </summary>
public class ShowOnInputMode : MonoBehaviour
{
    public InputMode hideIfInputMode = InputMode.None;
    public MBButton button;
    public GameObject obj;

    private void Awake()
    {
        PlayerInput.Event_InputModeChanged.AddListener(UIEvent_Show);

        // None only logs an error and still works as a mode: the targets then hide only while the
        // input mode is None.
        if (hideIfInputMode == InputMode.None)
        {
            Debug.LogError("No input mode set on: " + gameObject, gameObject);
        }
    }

    private void Start()
    {
        UIEvent_Show(PlayerInput.CurrentInputMode);
    }

    [EventAttributeRunWhenDisabled]
    public void UIEvent_Show(InputMode currentInputMode)
    {
        if (button != null)
        {
            if (currentInputMode == hideIfInputMode)
            {
                button.HideButton();
            }
            else
            {
                button.ShowButton();
            }
        }

        if (obj != null)
        {
            obj.SetActive(currentInputMode != hideIfInputMode);
        }
    }
}
