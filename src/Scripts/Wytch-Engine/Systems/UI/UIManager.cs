/*
 * Routes UI focus between a fixed set of layer components and switches the engine's input blocking
 * to match. Start waits for the engine to initialize, registers the layers and a prompt-refresh
 * listener, then waits for the game layer before setting IsReady. SetFocus records the old focus,
 * raises the matching enter event, blocks or unblocks engine input for most states and hands focus
 * to one layer through UILayer's virtual LoseFocus, GainFocus and SetControllerMaps hooks. The
 * many MBEvent properties are shared channels that other code can raise and listen to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MBEvents;

namespace Wytchwood
{
    /// <summary>
    /// The states passed to UIManager.SetFocus. NONE falls to its default case, so it updates the
    /// focus fields without changing the layer or the input blocking.
    /// </summary>
    public enum Focus
    {
        GAME,
        BOOK,
        CONTAINER,
        MENU,
        DIALOG,
        STORYBOOK,
        INSPECTOR,
        NEWCRAFTING,
        MAP,
        JOURNAL,
        MODAL,
        SACK,
        INPUTMAPPER,
        NONE
    }

    public class UIManager : MBEvents.MonoBehaviourSingleton<UIManager>
    {
        /// <summary>
        /// Filled by InitUILayers. SetFocusToLayer only accepts layers found here, so the list
        /// stays empty until Start has seen the engine initialize.
        /// </summary>
        private List<UILayer> uiLayers = new List<UILayer>();

        public MBEvent Event_OnEnterGame { get; } = new MBEvent();
        public MBEvent Event_OnEnterInspector { get; } = new MBEvent();
        public MBEvent Event_OnEnterDialog { get; } = new MBEvent();
        public MBEvent Event_OnEnterStorybook { get; } = new MBEvent();
        public MBEvent Event_OnEnterCrafting { get; } = new MBEvent();
        public MBEvent Event_OnEnterMap { get; } = new MBEvent();
        public MBEvent Event_OnEnterJournal { get; } = new MBEvent();
        public MBEvent Event_OnEnterMenu { get; } = new MBEvent();
        public MBEvent Event_OnEnterBook { get; } = new MBEvent();
        public MBEvent Event_OnEnterSack { get; } = new MBEvent();

        public MBEvent Event_InputSelectUp { get; } = new MBEvent();
        public MBEvent Event_InputSelectDown { get; } = new MBEvent();
        public MBEvent Event_InputSelectLeft { get; } = new MBEvent();
        public MBEvent Event_InputSelectRight { get; } = new MBEvent();
        public MBEvent Event_InputConfirm { get; } = new MBEvent();
        public MBEvent Event_InputCancel { get; } = new MBEvent();
        public MBEvent Event_InputOption { get; } = new MBEvent();
        public MBEvent Event_InputMove { get; } = new MBEvent();
        public MBEvent Event_InputSingleQuickSwap { get; } = new MBEvent();
        public MBEvent Event_InputExit { get; } = new MBEvent();
        public MBEvent Event_InputMenuPause { get; } = new MBEvent();
        public MBEvent Event_InputMenuMap { get; } = new MBEvent();
        public MBEvent Event_InputMenuJournal { get; } = new MBEvent();
        public MBEvent Event_InputMenuBook { get; } = new MBEvent();
        public MBEvent Event_InputMenuSack { get; } = new MBEvent();
        public MBEvent Event_InputMapSpeedUp_OnDown { get; } = new MBEvent();
        public MBEvent Event_InputMapSpeedUp_OnUp { get; } = new MBEvent();
        public MBEvent Event_InputMenuShiftLeft { get; } = new MBEvent();
        public MBEvent Event_InputMenuShiftRight { get; } = new MBEvent();
        public MBEvent Event_InputMenuShiftLeftSecondary { get; } = new MBEvent();
        public MBEvent Event_InputMenuShiftRightSecondary { get; } = new MBEvent();
        /// <summary>
        /// This is the only event this class listens to itself. Start subscribes
        /// UIEvent_UpdateInputPrompts, which passes the int on to every prompt as the controller
        /// type.
        /// </summary>
        public MBEvent<int> Event_InputUpdateInputPrompts { get; } = new MBEvent<int>();

        /// <summary>
        /// Set by SetUIVisibility and reflects only the canvas alpha, not whether the layers are
        /// active.
        /// </summary>
        public bool IsVisible { get; private set; }
        /// <summary>
        /// False from Awake until Start's coroutine sees both the engine and the game layer ready.
        /// </summary>
        public bool IsReady { get; private set; }

        /// <summary>
        /// Keeps one step of history: previousFocus holds the state from before the latest
        /// SetFocus. Both fields start as GAME, the enum's first value.
        /// </summary>
        private Focus previousFocus, focus;

        private UILayer currentLayer;
        public UILayer CurrentLayer
        {
            get
            {
                return currentLayer;
            }
        }

        public Focus Focus
        {
            get
            {
                return focus;
            }
        }

        public UIGame GameLayer;
        public UIContainer ContainerLayer;
        public UICraftingNew CraftingNewLayer;
        public UIBook BookLayer;
        public UISack SackLayer;
        public UIMap MapLayer;
        public UIJournal JournalLayer;
        public UIDialog DialogLayer;
        public UIStorybook StorybookLayer;
        public UIInspector InspectorLayer;
        public UIMenuV2 MenuLayer;
        public UIModal ModalLayer;
        public UICursor CursorLayer;

        public LoadingScreen LoadingScreen;
        public DisplayFPS DisplayFPS;
        public CanvasGroup UICanvasGroup;
        public CanvasGroup IngameCanvasGroup;

        public InputPromptTextMeshSet Prompts;

        [Tooltip("(Work around for Driving RectTransform bug) Keep these objects disabled in editor, and then awake them in OnEnable.")]
        public List<GameObject> AutoEnable;
        /// <summary>
        /// Runs on every enable, not just the first, so the listed objects are reactivated each
        /// time. Null entries are skipped.
        /// </summary>
        private void OnEnable()
        {
            if(AutoEnable != null)
                foreach(GameObject go in AutoEnable)
                {
                    go?.SetActive(true);
                }
        }
        public void SetUIVisibility(bool visible)
        {
            // Only the alpha changes, so hidden UI keeps its interactable and raycast settings.
            UICanvasGroup.alpha = visible ? 1f : 0f;
            IsVisible = visible;
        }

        protected override void Awake()
        {
            base.Awake();

            IsReady = false;
            // Mirrors the build setting's ShowFPS flag. The console command registered next flips
            // the same flag at runtime.
            DisplayFPS.gameObject.SetActive(WytchBuildSettings.Instance.ShowFPS);
            MBConsole.AddCommandMethod(this, "console_ToggleFPS");
        }

        void console_ToggleFPS()
        {
            WytchBuildSettings.Instance.ShowFPS = !WytchBuildSettings.Instance.ShowFPS;
            DisplayFPS.gameObject.SetActive(WytchBuildSettings.Instance.ShowFPS);
        }

        IEnumerator Start()
        {
            // Polls every 0.01 s with no timeout until the engine reports that it is initialized.
            while (!Engine.Instance.IsInitialized)
            {
                yield return new WaitForSeconds(0.01f);
            }
            // Layer registration and the listener subscription happen once, here, after the engine
            // wait.
            InitUILayers();
            Event_InputUpdateInputPrompts.AddListener(UIEvent_UpdateInputPrompts);
            
            // In the second wait, IsReady turns true only once the game layer is ready as well.
            while (!UIGame.Instance.IsReady)
            {
                yield return new WaitForSeconds(0.01f);
            }
            IsReady = true;
        }

        private void InitUILayers()
        {
            // Clearing first stops a repeat call from registering layers twice. List order has no
            // effect because lookups only test membership. CursorLayer is registered even though
            // no Focus value selects it.
            uiLayers.Clear();
            uiLayers.Add(GameLayer);
            uiLayers.Add(ContainerLayer);
            uiLayers.Add(CraftingNewLayer);
            uiLayers.Add(MapLayer);
            uiLayers.Add(JournalLayer);
            uiLayers.Add(DialogLayer);
            uiLayers.Add(StorybookLayer);
            uiLayers.Add(MenuLayer);
            uiLayers.Add(ModalLayer);
            uiLayers.Add(CursorLayer);
            uiLayers.Add(BookLayer);
            uiLayers.Add(InspectorLayer);
            uiLayers.Add(SackLayer);
        }

        /// <summary>
        /// The old focus is saved before it is overwritten, so after GAME, then MENU, then DIALOG,
        /// previousFocus is MENU. Player input is re-enabled on every call, whatever the target.
        /// </summary>
        public void SetFocus(Focus focus)
        {
            previousFocus = this.focus;
            this.focus = focus;
            Player.Instance.PlayerInput.enabled = true;

            switch (this.focus)
            {
                // GAME is the only case that unblocks engine input. STORYBOOK, INSPECTOR and MODAL
                // neither block nor unblock, so they keep whatever state the previous focus left.
                // CONTAINER and MODAL raise no enter event.
                case Focus.GAME:
                    Engine.Instance.Event_UnblockInput.Run();
                    Event_OnEnterGame.Run();
                    SetFocusToLayer(GameLayer);
                    break;
                case Focus.CONTAINER:
                    Engine.Instance.Event_BlockInput.Run();
                    SetFocusToLayer(ContainerLayer);
                    break;
                case Focus.MENU:
                    Engine.Instance.Event_BlockInput.Run();
                    Event_OnEnterMenu.Run();
                    SetFocusToLayer(MenuLayer);
                    break;
                case Focus.DIALOG:
                    Engine.Instance.Event_BlockInput.Run();
                    Event_OnEnterDialog.Run();
                    SetFocusToLayer(DialogLayer);
                    break;
                case Focus.STORYBOOK:
                    Event_OnEnterStorybook.Run();
                    SetFocusToLayer(StorybookLayer);
                    break;
                case Focus.INSPECTOR:
                    Event_OnEnterInspector.Run();
                    SetFocusToLayer(InspectorLayer);
                    break;
                case Focus.NEWCRAFTING:
                    Engine.Instance.Event_BlockInput.Run();
                    Event_OnEnterCrafting.Run();
                    SetFocusToLayer(CraftingNewLayer);
                    break;
                case Focus.MAP:
                    Engine.Instance.Event_BlockInput.Run();
                    Event_OnEnterMap.Run();
                    SetFocusToLayer(MapLayer);
                    break;
                case Focus.JOURNAL:
                    Engine.Instance.Event_BlockInput.Run();
                    Event_OnEnterJournal.Run();
                    SetFocusToLayer(JournalLayer);
                    break;
                case Focus.MODAL:
                    SetFocusToLayer(ModalLayer);
                    break;
                case Focus.BOOK:
                    Engine.Instance.Event_BlockInput.Run();
                    Event_OnEnterBook.Run();
                    SetFocusToLayer(BookLayer);
                    break;
                case Focus.SACK:
                    Engine.Instance.Event_BlockInput.Run();
                    Event_OnEnterSack.Run();
                    SetFocusToLayer(SackLayer);
                    break;
                case Focus.INPUTMAPPER: //New input mapper does not UILayer focus set, keeping this block to work with controller detection
                    // No layer focus change happens here, so CurrentLayer stays the layer from
                    // before.
                    Engine.Instance.SetControllerMap(new ControllerMap[1]);
                    break;
                // NONE lands here: the focus is recorded, but the current layer and the input
                // blocking are left untouched.
                default:break;
            }
        }

        /// <summary>
        /// This swaps with the saved state, because SetFocus overwrites previousFocus with the
        /// state being left. Two calls in a row from DIALOG (previous MENU) go to MENU and then
        /// back to DIALOG.
        /// </summary>
        public void SetFocusToPrevious()
        {
            SetFocus(previousFocus);
        }

        private void SetFocusToLayer(UILayer layer)
        {
            // A null layer, such as an unassigned inspector field, returns before the old layer
            // loses focus, so the current layer keeps it.
            if(layer == null)
            {
                return;
            }

            // The old layer loses focus even when it is the same as the new one, so reselecting a
            // layer runs LoseFocus and then GainFocus on it.
            if(currentLayer != null)
            {
                currentLayer.LoseFocus();
            }
            if (layer == null)
            {
                return;
            }
            // Only registered layers become current. If the scan finds no match, the old layer has
            // already lost focus but currentLayer still points to it.
            for (int i = 0; i < this.uiLayers.Count; ++i)
            {
                if (this.uiLayers[i] == layer)
                {
                    currentLayer = layer;
                    currentLayer.GainFocus();
                    // Controller maps are applied after GainFocus, and each layer chooses its maps
                    // through its own override.
                    currentLayer.SetControllerMaps();
                    return;
                }
            }
        }

        private void UIEvent_UpdateInputPrompts(int controllerType)
        {
            // FindObjectsOfTypeAll also returns inactive objects, so prompts in hidden panels are
            // updated too. It scans every loaded object of the type on each call.
            InputPrompt[] inputPrompts = Resources.FindObjectsOfTypeAll<InputPrompt>();
            foreach (InputPrompt inputPrompt in inputPrompts)
            {
                inputPrompt.UpdateInputPrompt(controllerType);
            }
            // Console-text prompts are a separate type, so they need their own search.
            InputPrompt_ConsoleText[] inputPrompts_Console = Resources.FindObjectsOfTypeAll<InputPrompt_ConsoleText>();
            foreach (InputPrompt_ConsoleText inputPrompt in inputPrompts_Console)
            {
                inputPrompt.UpdateInputPrompt(controllerType);
            }
        }

    }
}
