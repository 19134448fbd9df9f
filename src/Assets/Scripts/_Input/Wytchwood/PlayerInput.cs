/*
 * Reads one Rewired player each frame and turns its actions into movement vectors and events for
 * gameplay, menus and UI screens, choosing the handler by the current UI focus. Update first
 * refreshes which controller was last used, raising static events when the input mode, controller
 * type or hardware GUID changes, and then runs the handler for the focus; any focus other than
 * gameplay also gets shared navigation, confirm and cancel handling. Input stays blocked from
 * start-up, and again after a block event, until a frame in which nothing is held. Start waits for
 * the engine to initialise before subscribing to block events and choosing the starting
 * controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MBEvents;
using UnityEngine;
using Rewired;
using EasyFeedback;
using UnityEngine.UI;
using Wytchwood.Extensions;


namespace Wytchwood
{
    /// <summary>
    /// Extension helpers for InputMode.
    /// </summary>
    public static class InputExtensions
    {
        /// <summary>
        /// True for keyboard/mouse or touch, so callers can treat both pointer-style modes alike.
        /// </summary>
        public static bool IsTouchOrMouse(this InputMode mode)
        {
            return mode == InputMode.KeyboardMouse || mode == InputMode.Touch;
        }
    }
    
    /// <summary>
    /// Singleton input router; its per-frame timing uses deltaTime inherited from
    /// TimeScaleIndependentUpdate.
    /// </summary>
    public class PlayerInput : TimeScaleIndependentUpdate
    {
        /// <summary>
        /// Raised by UpdateInputInfo when the last active controller's type changes, and once by
        /// AssignInitialInput.
        /// </summary>
        public static MBEvent<ControllerType> Event_InputControllerChanged { get; } = new MBEvent<ControllerType>();
        /// <summary>
        /// Raised by UpdateInputInfo when the derived input mode changes, and once by
        /// AssignInitialInput.
        /// </summary>
        public static MBEvent<InputMode> Event_InputModeChanged { get; } = new MBEvent<InputMode>();


        /// <summary>
        /// Hardware type GUID of the last active controller; a change in it is what refreshes the
        /// button prompts.
        /// </summary>
        private System.Guid CurrentControllerGuid;

        public static PlayerInput Instance { get; private set; }
        public static ControllerType CurrentControllerType { get; private set; }
        /// <summary>
        /// Prompt set index sent to UIManager: 0 is the default for unrecognised gamepads, 4 is
        /// used for keyboard/mouse and for the steam GUID.
        /// </summary>
        public static int CurrentControllerPromptIndex { get; private set; }
        public static InputMode CurrentInputMode { get; private set; }
        public Rewired.Player rwPlayer { get; private set; }

        public GraphicRaycaster graphicRaycaster { get; private set; }

        /// <summary>
        /// Written every frame by the focus handlers and zeroed whenever input is blocked, the
        /// console is open or the focus does not use it.
        /// </summary>
        public Vector2 MoveDirection { get; set; }
        public Vector2 AimDirection { get; set; }

        public bool blockPlayerControl = true;

        /// <summary>
        /// Starts true, so nothing reaches handlers until a frame with no button held; see
        /// CheckInputBlock.
        /// </summary>
        private bool blockInput = true;
        public static float SingleClickTime = 0.3f;

        protected override void Awake()
        {
            base.Awake();
            // Last instance to wake becomes the static Instance.
            Instance = this;
            rwPlayer = ReInput.players.GetPlayer(0);
            // Relies on UIManager.Instance already existing when this Awake runs.
            graphicRaycaster = UIManager.Instance.GetComponent<GraphicRaycaster>();

            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        }

        /// <summary>
        /// Polls every 0.01 s until the engine is initialised, because the block events and initial
        /// controller setup depend on it.
        /// </summary>
        IEnumerator Start()
        {
            while (!Engine.Instance.IsInitialized)
                yield return new WaitForSeconds(0.01f);
            
            Engine.Instance.Event_BlockInput.AddListener(WorldEvent_BlockInput);
            Engine.Instance.Event_UnblockInput.AddListener(WorldEvent_UnblockInput);

            AssignInitialInput();
        }

        protected override void Update()
        {
            // Update can run before Start has finished waiting, so it bails out until
            // initialisation is done.
            if (!Engine.Instance.IsInitialized)
                return;

            // Returning before base.Update also skips the base class's per-frame work while a
            // scene fades in.
            if (Engine.Instance.FadingInScene)
                return;

            base.Update();

            if (MBConsole.IsOpen)
            {
                // With the console open, movement and aim are cleared so the character does not
                // keep moving on stale values.
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }
            
            // Refreshed before dispatch so a controller switch changes the mode-dependent branches
            // in the same frame.
            UpdateInputInfo();
            
            switch (UIManager.Instance.Focus)
            {
                case Focus.GAME:
                    UpdateInputGame();
                    break;
                case Focus.CONTAINER:
                    UpdateInputContainer();
                    break;
                case Focus.MENU:
                    UpdateInputMenu();
                    break;
                case Focus.DIALOG:
                    UpdateInputDialog();
                    break;
                case Focus.STORYBOOK:
                    UpdateInputStorybook();
                    break;
                case Focus.INSPECTOR:
                    UpdateInputInspector();
                    break;
                case Focus.NEWCRAFTING:
                    UpdateInputNewCrafting();
                    break;
                case Focus.MAP:
                    UpdateInputMap();
                    break;
                case Focus.JOURNAL:
                    UpdateInputJournal();
                    break;
                case Focus.SACK:
                    UpdateInputInventory();
                    break;
                // NONE and MODAL have no focus-specific actions but still fall through to
                // UpdateUIEvents below.
                case Focus.NONE:
                    break;
                case Focus.MODAL:
                    break;
            }
            
            if (UIManager.Instance.Focus != Focus.GAME)
                UpdateUIEvents();
        }

        /// <summary>
        /// Vibrates every vibration-capable joystick of the player with a magnitude and duration
        /// picked by amount; does nothing when rumble is disabled in preferences.
        /// </summary>
        public void Rumble(RumbleAmount amount = RumbleAmount.MEDIUM)
        {
            if (PreferencesManager.Data.DisableRumble)
                return;
            
            // Defaults to the medium pair; the default branch below sets the same values again.
            float rumbleMagnitude = Engine.Instance.InputSettings.MediumRumbleMagnitude;
            // Durations come from the camera shake settings rather than the input settings.
            float rumbleDuration = Engine.Instance.CameraSettings.MediumShakeDuration;
            switch (amount)
            {
                case RumbleAmount.TEENY:
                    rumbleMagnitude = Engine.Instance.InputSettings.TeenyRumbleMagnitude;
                    rumbleDuration = Engine.Instance.CameraSettings.TeenyShakeDuration;
                    break;
                case RumbleAmount.SMALL:
                    rumbleMagnitude = Engine.Instance.InputSettings.SmallRumbleMagnitude;
                    rumbleDuration = Engine.Instance.CameraSettings.TeenyShakeDuration;
                    break;
                case RumbleAmount.LARGE:
                    rumbleMagnitude = Engine.Instance.InputSettings.LargeRumbleMagnitude;
                    rumbleDuration = Engine.Instance.CameraSettings.LargeShakeDuration;
                    break;
                case RumbleAmount.VLAMBEER:
                    rumbleMagnitude = Engine.Instance.InputSettings.VlambeerRumbleMagnitude;
                    rumbleDuration = Engine.Instance.CameraSettings.VlambeerShakeDuration;
                    break;
                default:
                    rumbleMagnitude = Engine.Instance.InputSettings.MediumRumbleMagnitude;
                    rumbleDuration = Engine.Instance.CameraSettings.MediumShakeDuration;
                    break;
            }

            foreach (var joystick in rwPlayer.controllers.Joysticks)
            {
                if(!joystick.supportsVibration)
                    continue;
                
                // Every motor on the joystick gets the same magnitude and duration.
                for(int i = 0; i < joystick.vibrationMotorCount; i++)
                {
                    joystick.SetVibration(i, rumbleMagnitude, rumbleDuration);
                }
            }
        }

        /// <summary>
        /// Per-motor variant: the left and right levels and durations are passed straight to each
        /// vibration-capable joystick.
        /// </summary>
        public void Rumble(float leftMotorLevel, float rightMotorLevel, float leftMotorDuration, float rightMotorDuration)
        {
            if (PreferencesManager.Data.DisableRumble)
                return;
            
            foreach (var joystick in rwPlayer.controllers.Joysticks)
            {
                if(!joystick.supportsVibration)
                    continue;
                
                joystick.SetVibration(leftMotorLevel, rightMotorLevel, leftMotorDuration, rightMotorDuration);
            }
        }

        /// <summary>
        /// Time since prompts were last sent; it only advances while UpdateControllerPrompts runs.
        /// </summary>
        private float updateInputPromptTimer = 0f;
        /// <summary>
        /// Initialised to 0 and not reassigned in this class, so the timer check always passes and
        /// every call sends prompts.
        /// </summary>
        private static float updateInputPromptTimerTarget = 0f;
        /// <summary>
        /// Maps the current controller GUID to a prompt set index and sends it to UIManager; it
        /// runs only when the GUID changes and at start-up.
        /// </summary>
        private void UpdateControllerPrompts()
        {
            if (updateInputPromptTimer >= updateInputPromptTimerTarget)
            {
                updateInputPromptTimer = 0;
                // Reset first so a gamepad matching none of the known GUIDs ends up at 0.
                CurrentControllerPromptIndex = 0;

                if (CurrentInputMode == InputMode.KeyboardMouse)
                {
                    CurrentControllerPromptIndex = 4;
                }
                else
                {
                    // Each check compares the GUID's string form with a string from
                    // RegularControllerGUIDs; the checks do not stop early, so a later match would
                    // override an earlier one.
                    if (CurrentControllerGuid.ToString() == RegularControllerGUIDs.xboxone ) {
                        CurrentControllerPromptIndex = 0;
                    }
                    if (CurrentControllerGuid.ToString() == RegularControllerGUIDs.xbox360) {
                        CurrentControllerPromptIndex = 1;
                    }
                    if (CurrentControllerGuid.ToString() == RegularControllerGUIDs.ps4 ) {
                        CurrentControllerPromptIndex = 2;
                    }
                    // Both PlayStation GUIDs share prompt set 2.
                    if (CurrentControllerGuid.ToString() == RegularControllerGUIDs.ps5) {
                        CurrentControllerPromptIndex = 2;
                    }
                    // All five Switch controller layouts share prompt set 3.
                    if (CurrentControllerGuid.ToString() == RegularControllerGUIDs.switchJoyconLeft || 
                        CurrentControllerGuid.ToString() == RegularControllerGUIDs.switchJoyconRight || 
                        CurrentControllerGuid.ToString() == RegularControllerGUIDs.switchJoyconDual || 
                        CurrentControllerGuid.ToString() == RegularControllerGUIDs.switchJoyconHandheld || 
                        CurrentControllerGuid.ToString() == RegularControllerGUIDs.switchProController) {
                        CurrentControllerPromptIndex = 3;
                    }
                    if (CurrentControllerGuid.ToString() == RegularControllerGUIDs.steam) {
                        CurrentControllerPromptIndex = 4;
                    }
                }

                UIManager.Instance.Event_InputUpdateInputPrompts.Run(CurrentControllerPromptIndex);
            }
            updateInputPromptTimer += deltaTime;
        }

        /// <summary>
        /// Joystick maps to Gamepad; keyboard, mouse and any other type map to KeyboardMouse, so
        /// this never yields Touch.
        /// </summary>
        private InputMode GetInputModeFromControllerType(ControllerType controllerType)
        {
            switch (controllerType) {
                case ControllerType.Joystick: {
                    return InputMode.Gamepad;
                }
                case ControllerType.Keyboard: {
                    return InputMode.KeyboardMouse;
                }
                case ControllerType.Mouse: {
                    return InputMode.KeyboardMouse;
                }
            }

            return InputMode.KeyboardMouse;
        }
        
        /// <summary>
        /// Detects a change of the last active controller and raises events in a fixed order: mode
        /// first, then controller type, then prompts when the GUID changed.
        /// </summary>
        public void UpdateInputInfo()
        {
            // Returns when no controller has been used yet, leaving the current state alone.
            if (rwPlayer == null || rwPlayer.controllers.GetLastActiveController() == null)
                return;
            
            var oldGuid = CurrentControllerGuid;
            var newGuid = rwPlayer.controllers.GetLastActiveController().hardwareTypeGuid;
            var newType = rwPlayer.controllers.GetLastActiveController().type;
            var inputMode = GetInputModeFromControllerType(newType);
            // Each of these comparisons is done on its own; for example, switching from keyboard
            // to a gamepad changes mode to Gamepad, type to Joystick and the GUID, so all three
            // notifications fire in one frame.
            var guidChanged = newGuid != oldGuid;
            var typeChanged = newType != CurrentControllerType;
            
            if (inputMode != CurrentInputMode)
            {
                CurrentInputMode = inputMode;
                Debug.Log("Switch Input Mode: " + CurrentInputMode);
                Event_InputModeChanged.Run(CurrentInputMode);
            }
            
            if (typeChanged)
            {
                CurrentControllerType = newType;
                Event_InputControllerChanged.Run(CurrentControllerType);
            }
            
            if (guidChanged)
            {
                CurrentControllerGuid = newGuid;
                UpdateControllerPrompts();
            }
        }

        /// <summary>
        /// Picks a starting controller, sets the static state and always broadcasts both events and
        /// the prompts, even when nothing changed.
        /// </summary>
        public void AssignInitialInput()
        {
            var lastController = rwPlayer.controllers.GetLastActiveController();
            
            // Takes the first entry of all controllers in place of the last active one.
            foreach (var controller in ReInput.controllers.Controllers)
            {
                lastController = controller;
                break;
            }
            
            // A joystick, if any is connected, wins over the entry chosen above; so the result is
            // the first joystick, else the first controller, else the last active one.
            foreach (var controller in ReInput.controllers.Joysticks)
            {
                lastController = controller;
                break;
            }

            if (lastController != null)
            {
                CurrentControllerGuid = lastController.hardwareTypeGuid;
                CurrentControllerType = lastController.type;
                CurrentInputMode = GetInputModeFromControllerType(CurrentControllerType);
            }
            else
            {
                // With no controller at all the state falls back to keyboard with an empty GUID,
                // which gives prompt index 4.
                CurrentControllerGuid = Guid.Empty;
                CurrentControllerType = ControllerType.Keyboard;
                CurrentInputMode = GetInputModeFromControllerType(CurrentControllerType);
            }
            Event_InputModeChanged.Run(CurrentInputMode);
            Event_InputControllerChanged.Run(CurrentControllerType);
            UpdateControllerPrompts();
        }

        /// <summary>
        /// Pauses only while gameplay has focus and the player object is active, so menus and scene
        /// changes are left alone.
        /// </summary>
        private void OnControllerDisconnected(ControllerStatusChangedEventArgs changed)
        {
            Debug.Log("Controller Disconnected:" + changed);
            
            if (UIManager.Instance != null && 
                UIManager.Instance.Focus == Focus.GAME &&
                Player.Instance != null && 
                Player.Instance.gameObject.activeInHierarchy)
                PauseGame();
        }

        void SteamOverlayOpened(bool open)
        {
            Debug.Log("Steam overlay opened: " + open);
            if (open)
                PauseGame();
        }

        /// <summary>
        /// In closed beta mode a screenshot of the game is taken before the pause menu opens, so
        /// the menu does not appear in it.
        /// </summary>
        void PauseGame()
        {
            if (WytchBuildSettings.Instance.ClosedBetaMode)
                StartCoroutine(ScreenshotGameNotPauseMenu());
            else
                UIGame.Instance.Event_OpenPauseMenu.Run();
        }

        private IEnumerator ScreenshotGameNotPauseMenu()
        {
            FeedbackForm form = GameObject.FindGameObjectWithTag("EasyFeedback").GetComponent<FeedbackForm>();

            // Waits for the feedback form's screenshot coroutine to finish before opening the
            // menu.
            yield return StartCoroutine(form.FeedbackScreenshot());
            
            UIGame.Instance.Event_OpenPauseMenu.Run();
        }

        /// <summary>
        /// Gameplay handler: reads movement and aim axes and turns button presses into player and
        /// UI events.
        /// </summary>
        void UpdateInputGame()
        {
            // While blocked, the player stops and no actions fire.
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }
            
            // Player positional input
            MoveDirection = new Vector2(rwPlayer.GetAxis(0), rwPlayer.GetAxis(1));
            AimDirection = new Vector2(rwPlayer.GetAxis(15), rwPlayer.GetAxis(16));

            // Action 50 pauses from gameplay; in other focuses the same action is sent as menu
            // pause or exit instead.
            if (rwPlayer.GetButtonDown(50))
                PauseGame();
                
            // The else-if chain sends at most one interact event per frame, so the press frame
            // does not also send the held event.
            if (rwPlayer.GetButtonDown(2))
                Player.Instance.Event_OnInteractButtonDown.Run();
            else if (rwPlayer.GetButton(2))
                Player.Instance.Event_OnInteractButton.Run();
            else if (rwPlayer.GetButtonUp(2))
                Player.Instance.Event_OnInteractButtonUp.Run();
                
            if (rwPlayer.GetButtonDown(109))
                Player.Instance.Event_OnCursorBasedInteractDown.Run();
            else if (rwPlayer.GetButtonShortPress(109))
                Player.Instance.Event_OnCursorBasedInteract.Run();
            else if (rwPlayer.GetButtonUp(109))
                Player.Instance.Event_OnInteractButtonUp.Run();

            // Each of these open actions is checked again by its screen's handler (3 in crafting,
            // 72 in inventory, 87 in map, 102 in journal), so pressing it again closes the screen.
            if (rwPlayer.GetButtonDown(3)) {
                WytchAudio.PostEvent("Play_sfx_ui_spellbook_open", gameObject);
                UIGame.Instance.Event_OpenNewCrafting.Run();
            }

            if (rwPlayer.GetButtonDown(72)) {
                WytchAudio.PostEvent("Play_sfx_ui_spellbook_open", gameObject);
                UIGame.Instance.Event_OpenInventory.Run();
            }
            
            if (rwPlayer.GetButtonDown(87)) {
                WytchAudio.PostEvent("Play_sfx_ui_spellbook_open", gameObject);
                UIGame.Instance.Event_OpenMap.Run();
            }

            if (rwPlayer.GetButtonDown(102)) {
                WytchAudio.PostEvent("Play_sfx_ui_spellbook_open", gameObject);
                UIGame.Instance.Event_OpenJournal.Run();
            }

            if (rwPlayer.GetButtonDown(31))
            {
                UIGame.Instance.Event_ToggleInspection.Run();
            }

            if (rwPlayer.GetButtonDown(6)) {
                Player.Instance.Event_OnPrimaryActionButton.Run();
            }

            UpdateInputItembar();
        }

        /// <summary>
        /// Slot keys are checked in order with else-if, so when several are pressed in one frame
        /// only the lowest slot is selected.
        /// </summary>
        private void UpdateInputItembar()
        {
            if (rwPlayer.GetButtonDown(19))
                UIGame.Instance.Event_SelectItem.Run(0);
            else if (rwPlayer.GetButtonDown(20))
                UIGame.Instance.Event_SelectItem.Run(1);
            else if (rwPlayer.GetButtonDown(21))
                UIGame.Instance.Event_SelectItem.Run(2);
            else if (rwPlayer.GetButtonDown(22))
                UIGame.Instance.Event_SelectItem.Run(3);
            else if (rwPlayer.GetButtonDown(23))
                UIGame.Instance.Event_SelectItem.Run(4);
            else if (rwPlayer.GetButtonDown(103))
                UIGame.Instance.Event_SelectItem.Run(5);
            else if (rwPlayer.GetButtonDown(104))
                UIGame.Instance.Event_SelectItem.Run(6);
            else if (rwPlayer.GetButtonDown(105))
                UIGame.Instance.Event_SelectItem.Run(7);

            if (rwPlayer.GetButtonDown(115)) // SB right
                UIManager.Instance.Event_InputSelectRight.Run();
            else if (rwPlayer.GetButtonDown(116)) // SB left
                UIManager.Instance.Event_InputSelectLeft.Run();

        }

        /// <summary>
        /// Menu handler does no block check; it only clears movement and forwards action 50 as menu
        /// pause.
        /// </summary>
        private void UpdateInputMenu()
        {
            MoveDirection = Vector3.zero;
            AimDirection = Vector3.zero;

            if (rwPlayer.GetButtonDown(50))
                UIManager.Instance.Event_InputMenuPause.Run();
        }

        private void UpdateInputDialog()
        {
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }

            // Dialog does not move the player, so both vectors are cleared even when unblocked.
            MoveDirection = Vector3.zero;
            AimDirection = Vector3.zero;
            
            if (rwPlayer.GetButtonDown(39))
                UIDialog.Event_Confirm.Run();
            
            // Actions 39 and 110 both confirm the dialog.
            if (rwPlayer.GetButtonDown(110))
                UIDialog.Event_Confirm.Run();

            if (rwPlayer.GetButtonDown(40))
                UIDialog.Event_Cancel.Run();
            
            // Actions 33 and 36 step through options; UpdateUIEvents also sends them as left and
            // right selection in the same frame.
            if (rwPlayer.GetButtonDown(33))
                UIDialog.Event_PreviousDialogueOption.Run();
            
            if (rwPlayer.GetButtonDown(36))
                UIDialog.Event_NextDialogueOption.Run();
        }

        private void UpdateInputStorybook()
        {
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }

            MoveDirection = Vector3.zero;
            AimDirection = Vector3.zero;

            if (rwPlayer.GetButtonDown(39))
                UIStorybook.Event_Confirm.Run();

            if (rwPlayer.GetButtonDown(40))
                UIStorybook.Event_Cancel.Run();
        }

        private void UpdateInputInspector()
        {
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }

            // Movement is built from action 107 as x and action 106 as y while inspecting.
            MoveDirection = new Vector2(rwPlayer.GetAxis(107), rwPlayer.GetAxis(106));

            // Action 31 opens inspection in gameplay and cancels it here.
            if (rwPlayer.GetButtonDown(31))
                UIManager.Instance.Event_InputCancel.Run();
        }

        private void UpdateInputNewCrafting()
        {
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }

            MoveDirection = Vector3.zero;
            AimDirection = Vector3.zero;

            UpdateUIBookEvents();
            
            // Either cancel (40) or the crafting open action (3) exits, so the open button also
            // closes the screen.
            if (rwPlayer.GetButtonDown(40) || rwPlayer.GetButtonDown(3))
            {
                UIManager.Instance.Event_InputExit.Run();
            }

            // Crafting gets separate down and up events so the screen can react to how long
            // confirm is held.
            if (rwPlayer.GetButtonDown(39)) {
                UICraftingNew.Event_OnCraftDown.Run();
            }
            if (rwPlayer.GetButtonUp(39)) {
                UICraftingNew.Event_OnCraftUp.Run();
            }
        }

        private void UpdateInputContainer()
        {
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }
            
            MoveDirection = Vector3.zero;
            AimDirection = Vector3.zero;
            
            if (rwPlayer.GetButtonDown(39))
            {
                // In container focus confirm sends a quick swap, on top of the normal confirm sent
                // by UpdateUIEvents.
                UIManager.Instance.Event_InputSingleQuickSwap.Run();
            }
        }
        
        private void UpdateInputMap()
        {
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }

            // Gamepad moves with actions 107/106 and aims with 15/16; pointer modes take movement
            // from 113/114 and aim from 107/106.
            if (CurrentInputMode == InputMode.Gamepad)
            {
                MoveDirection = new Vector2(rwPlayer.GetAxis(107), rwPlayer.GetAxis(106));
                AimDirection = new Vector2(rwPlayer.GetAxis(15), rwPlayer.GetAxis(16));
            }
            else if (CurrentInputMode.IsTouchOrMouse())
            {
                // Pointer deltas are negated and scaled by 0.3, so an axis pair of (1, 0) gives a
                // movement of (-0.3, 0).
                MoveDirection = -0.3f*new Vector2(rwPlayer.GetAxis(113), rwPlayer.GetAxis(114));
                AimDirection = new Vector2(rwPlayer.GetAxis(107), rwPlayer.GetAxis(106));
            }
            
            UpdateUIBookEvents();
            
            if (rwPlayer.GetButtonDown(87))
                UIManager.Instance.Event_InputExit.Run();
            
            // Releasing action 110 ends a map drag.
            if (rwPlayer.GetButtonUp(110)) // mouse interact up
                UIMap.Event_EndDrag.Run();
            
            // The zoom axis is sent every frame, including when it is 0.
            float inputValue = rwPlayer.GetAxis(56);
            UIMap.Event_SendMapZoomData.Run(inputValue);
        }
        
        private void UpdateInputJournal()
        {
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }

            MoveDirection = Vector3.zero;
            AimDirection = Vector3.zero;
            
            UpdateUIBookEvents();

            // Action 60 tracks the selected quest; action 102, which opened the journal, cancels
            // it.
            if (rwPlayer.GetButtonDown(60))
                UIJournal.Event_TrackQuest.Run();
            
            if (rwPlayer.GetButtonDown(102))
                UIManager.Instance.Event_InputCancel.Run();

        }

        private void UpdateInputInventory()
        {
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }

            MoveDirection = Vector3.zero;
            AimDirection = Vector3.zero;
            
            UpdateUIBookEvents();
            
            // The inventory open action closes it only in keyboard/mouse mode; other modes rely on
            // the shared cancel.
            if (CurrentInputMode == InputMode.KeyboardMouse)
            {
                if (rwPlayer.GetButtonDown(72))
                    UIManager.Instance.Event_InputCancel.Run();
            }
        }
        
        /// <summary>
        /// Page-shift actions shared by the crafting, map, journal and inventory screens.
        /// </summary>
        private void UpdateUIBookEvents()
        {
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }
            
            if (rwPlayer.GetButtonDown(62))
                UIManager.Instance.Event_InputMenuShiftLeft.Run();
            
            if (rwPlayer.GetButtonDown(63))
                UIManager.Instance.Event_InputMenuShiftRight.Run();

            if (rwPlayer.GetButtonDown(84))
                UIManager.Instance.Event_InputMenuShiftLeftSecondary.Run();
            
            if (rwPlayer.GetButtonDown(85))
                UIManager.Instance.Event_InputMenuShiftRightSecondary.Run();
        }

        /// <summary>
        /// Shared UI navigation for every non-gameplay focus, run after the focus handler in the
        /// same frame.
        /// </summary>
        private void UpdateUIEvents()
        {
            if (CheckInputBlock())
            {
                MoveDirection = Vector3.zero;
                AimDirection = Vector3.zero;
                return;
            }
            
            if (rwPlayer.GetButtonDown(37))
                UIManager.Instance.Event_InputSelectUp.Run();
            if (rwPlayer.GetButtonDown(38))
                UIManager.Instance.Event_InputSelectDown.Run();
            if (rwPlayer.GetButtonDown(33))
                UIManager.Instance.Event_InputSelectLeft.Run();
            if (rwPlayer.GetButtonDown(36))
                UIManager.Instance.Event_InputSelectRight.Run();
            
            if (rwPlayer.GetButtonDown(47))
                UIManager.Instance.Event_InputMove.Run();
            if (rwPlayer.GetButtonDown(39))
                UIManager.Instance.Event_InputConfirm.Run();
            // Escape is read from Unity's own Input as well as from action 40, so it cancels even
            // without a Rewired mapping.
            if (rwPlayer.GetButtonDown(40) || Input.GetKeyDown(KeyCode.Escape))
                UIManager.Instance.Event_InputCancel.Run();
            if (rwPlayer.GetButtonDown(50))
                UIManager.Instance.Event_InputExit.Run();

            // Press events above fire once; held buttons below add auto-repeat.
            UpdateHeldNavButtons();

            // Inspector focus does not get the map speed-up events.
            if (UIManager.Instance.Focus != Focus.GAME && UIManager.Instance.Focus != Focus.INSPECTOR)
            {
                if (rwPlayer.GetButtonDown(61))
                    UIManager.Instance.Event_InputMapSpeedUp_OnDown.Run();
                if (rwPlayer.GetButtonUp(61))
                    UIManager.Instance.Event_InputMapSpeedUp_OnUp.Run();
            }
        }

        /// <summary>
        /// Auto-repeats a held direction through the hold timers, and releasing any direction
        /// resets them.
        /// </summary>
        private void UpdateHeldNavButtons()
        {
            if (rwPlayer.GetButton(37))
            {
                // All four directions share one pair of timers, so each held direction in a frame
                // adds deltaTime to them again.
                if(UpdateAndEngageHoldTimers())
                    UIManager.Instance.Event_InputSelectUp.Run();
            }

            if (rwPlayer.GetButton(38))
            {
                if(UpdateAndEngageHoldTimers())
                    UIManager.Instance.Event_InputSelectDown.Run();
            }

            if (rwPlayer.GetButton(33))
            {
                if(UpdateAndEngageHoldTimers())
                    UIManager.Instance.Event_InputSelectLeft.Run();
            }

            if (rwPlayer.GetButton(36))
            {
                if(UpdateAndEngageHoldTimers())
                    UIManager.Instance.Event_InputSelectRight.Run();
            }
            
            if (rwPlayer.GetButtonUp(37))
                ResetHoldTimers();

            if (rwPlayer.GetButtonUp(38))
                ResetHoldTimers();

            if (rwPlayer.GetButtonUp(33))
                ResetHoldTimers();

            if (rwPlayer.GetButtonUp(36))
                ResetHoldTimers();
        }

        /// <summary>
        /// HoldTimer measures the delay before repeating starts, HoldSelectTimer the gap between
        /// repeats; both reset when a direction is released.
        /// </summary>
        float HoldTimer = 0f;
        float HoldSelectTimer = 0f;
        /// <summary>
        /// Returns true on frames where a repeat should fire. HoldSelectTimer only grows after
        /// HoldTimer passes InputHoldTime, so with 0.5 s and a 0.1 s gap the first repeat comes a
        /// little after 0.6 s and later ones about every 0.1 s plus one frame, since the firing
        /// frame resets the gap to 0 without adding deltaTime.
        /// </summary>
        private bool UpdateAndEngageHoldTimers()
        {
            bool triggeringAnInput = false;
            HoldTimer += deltaTime;
            if (HoldTimer > Engine.Instance.UISettings.InputHoldTime)
            {
                if (HoldSelectTimer > Engine.Instance.UISettings.HoldTimeBetweenInputs)
                {
                    HoldSelectTimer = 0f;
                    triggeringAnInput = true;
                }
                else
                    HoldSelectTimer += deltaTime;
            }

            return triggeringAnInput;
        }

        private void ResetHoldTimers()
        {
            HoldTimer = 0f;
            HoldSelectTimer = 0f;
        }

        /// <summary>
        /// Returns whether input is blocked; a block clears itself on the first frame in which no
        /// button, positive or negative, is held. For example, a button held across a block event
        /// stays ignored until it is released.
        /// </summary>
        private bool CheckInputBlock()
        {
            if (blockInput)
            {
                if (rwPlayer.GetAnyButton() || rwPlayer.GetAnyNegativeButton())
                    return blockInput;

                blockInput = false;
                return blockInput;
            }
            return blockInput;
        }

        /// <summary>
        /// Engine block event: sets the block so it lasts until the next frame with nothing held.
        /// </summary>
        void WorldEvent_BlockInput()
        {
            blockInput = true;
        }

        /// <summary>
        /// Engine unblock event: clears the block at once, even while buttons are held.
        /// </summary>
        void WorldEvent_UnblockInput()
        {
            blockInput = false;
        }
    }
}
