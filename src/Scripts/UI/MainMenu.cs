/*
 * Runs the title screen and main menu. Start waits until the engine and the Rewired input player
 * are ready, looks for save slots (hiding Continue and Load when there are none) and, once the
 * save and preference managers are ready, calls StartMenu. StartMenu either plays the engagement
 * screen, which fades its overlay and schedules the menu reveal, or jumps straight to the revealed
 * menu. The reveal is one DOTween sequence: it fades out the title, pans the backdrop, and fades
 * the buttons in one after another before selection is enabled. Each frame Update turns Rewired
 * input into MBEvents, whose handlers act on whichever button group (main, settings, graphics or
 * audio) is currently shown.
 */
using System;
using System.Collections;
using Rewired;
using DG.Tweening;
using UnityEngine;
using Wytchwood;

public class MainMenuV2 : MBEvents.MonoBehaviourSingleton<MainMenuV2>, MenuSetIndexInterface
{
	// Events
	public MBEvents.MBEvent Event_InputAny { get; } = new MBEvents.MBEvent();
	public MBEvents.MBEvent Event_InputSelectUp { get; } = new MBEvents.MBEvent();
	public MBEvents.MBEvent Event_InputSelectDown { get; } = new MBEvents.MBEvent();
	public MBEvents.MBEvent Event_InputSelectLeft { get; } = new MBEvents.MBEvent();
	public MBEvents.MBEvent Event_InputSelectRight { get; } = new MBEvents.MBEvent();
	public MBEvents.MBEvent Event_InputConfirm { get; } = new MBEvents.MBEvent();
	public MBEvents.MBEvent Event_InputCancel { get; } = new MBEvents.MBEvent();
	public MBEvents.MBEvent Event_InputDelete { get; } = new MBEvents.MBEvent();

	/// <summary>
	/// Static so it can be listened to without the menu instance; Start raises it once when the
	/// menu starts.
	/// </summary>
	public static MBEvents.MBEvent Event_InMainMenu { get; } = new MBEvents.MBEvent();

	/// <summary>
	/// The serialized value is overwritten in Awake from GameEngine.PlayerEngaged, and
	/// ConfirmEngagement clears it.
	/// </summary>
	[SerializeField] private bool waitingForEngagement = true;

	/// <summary>
	/// Set in Awake and not reset anywhere in this class.
	/// </summary>
	public static bool MainMenuWasUsed { get; private set; }

	// Private
	bool acceptsInput;

	/// <summary>
	/// True only between StartEngagementScreenIntro and OnEngagementScreenIntroEnd, so a skip input
	/// ends the intro only while it is running.
	/// </summary>
	bool playingEngagementScreenIntro;
	bool playingMenuRevealIntro;
	/// <summary>
	/// Once set, StartMenuReveal returns at once, so the delayed Invoke, the call in Start and the
	/// prompt callback cannot replay the reveal.
	/// </summary>
	bool playedMenuRevealIntro;

	/// <summary>
	/// Null until Start's wait loop assigns it, and UpdateMenuInputs returns early while it is
	/// null.
	/// </summary>
	public Rewired.Player rwPlayer = null;

	// System
	System.Collections.Generic.List<int> saveSlots;

	// Settings
	public MainMenuSettings MainMenuSettings;

	// Credits
	public Animator Credits;

	// Engagement Screen
	[Header("Engagement Screen")]
	public GameObject engagementScreenRoot;
	/// <summary>
	/// Its alpha fades to 0 at the start of the reveal and is forced to 0 in OnMenuRevealEnd.
	/// </summary>
	public CanvasGroup engagementScreenRootCG;
	public CanvasGroup engagementScreenOverlay;
	public GameObject sceneScreenOverlay;
	public UIButtonMenu engagementScreenPrompt;
	public GameObject engagementScreenEffects;

	// Buttons
	[Header("Menu Buttons")]
	public UIButtonMenu continueButton;
	public UIButtonMenu newGameButton;
	public UIButtonMenu loadGameButton;
	public UIButtonMenu settingsButton;
	public UIButtonMenu feedbackButton;
	public UIButtonMenu exitButton;

	// Selection
	[Header("Debug")] public int currentSelectionIndex = -1;
	/// <summary>
	/// UpdateIndicator moves it onto the selected button of the active group every frame.
	/// </summary>
	public RectTransform indicator;

	// Menu Roots
	[Header("Menu Roots")]
	public GameObject menuButtonsRoot;

	// FileSelector
	[Header("File Selector")]
	public FileSelection fileSelector;

	// Scene
	[Header("Scene")]
	public GameObject backdrop;
	/// <summary>
	/// The length of its "Pan Down" clip sets the reveal timing, and OnMenuRevealEnd switches it to
	/// "Static".
	/// </summary>
	public Animator backdropAnimator;

	// Button Group
	public UIButtonGroup menuButtonGroup { get; private set; }

	// Tweens
	Sequence engagementScreenIntroTween;
	/// <summary>
	/// Kept so OnMenuRevealEnd can kill it when the reveal is skipped.
	/// </summary>
	Sequence revealMenuTween;


	// Methods
	protected override void Awake ()
	{
		base.Awake();

		// Setup our buttons and their event callbacks
		menuButtonGroup = new UIButtonGroup();
		menuButtonGroup.GameObjectRoot = menuButtonsRoot;

		// The order of AddButton sets the indices used by currentSelectionIndex and the
		// top-to-bottom order of the button fade-in.
		menuButtonGroup.AddButton(continueButton);
		menuButtonGroup.AddButton(newGameButton);
		menuButtonGroup.AddButton(loadGameButton);
		menuButtonGroup.AddButton(settingsButton);

		// Feedback joins the group only in closed beta when it is not hidden; otherwise it is
		// deactivated and left out of navigation.
		if (WytchBuildSettings.Instance.ClosedBetaMode && !WytchBuildSettings.Instance.HideFeedback)
		{
			menuButtonGroup.AddButton(feedbackButton);
		}
		else
		{
			feedbackButton.gameObject.SetActive(false);
		}

		menuButtonGroup.AddButton(exitButton);
		// Whenever the group reports a selection, the highlight goes back to index 0.
		menuButtonGroup.OnSelection = ResetButtonSelection;
		
		// We start disabled
		menuButtonGroup.EnableSelection(false, true);

		// Make sure the game is running properly
		Engine.Instance.DelayedEvents.Clear();
		Engine.Instance.ResetQuestsAndObjectives();

		// Subscribe to any relevant inputs
		Event_InputAny.AddListener(UIEvent_InputAny);
		Event_InputSelectUp.AddListener(UIEvent_InputSelectUp);
		Event_InputSelectDown.AddListener(UIEvent_InputSelectDown);
		Event_InputConfirm.AddListener(UIEvent_InputConfirm);
		Event_InputSelectLeft.AddListener(UIEvent_InputSelectLeft);
		Event_InputSelectRight.AddListener(UIEvent_InputSelectRight);

		// A player who has already engaged skips the engagement screen, because StartMenu then
		// runs both end handlers directly.
		waitingForEngagement = !GameEngine.Instance.PlayerEngaged;

		// DOTween sequences and WaitForSeconds use scaled time, so a time scale left at 0 would
		// freeze the intro and the wait loops.
		Time.timeScale = 1;

		// These stay hidden until StartEngagementScreenIntro or OnMenuRevealEnd turns them on.
		engagementScreenRoot.SetActive(false);
		sceneScreenOverlay.SetActive(false);
		backdrop.SetActive(false);

		fileSelector.parentMenu = menuButtonGroup;

		string pressCommand = "Press Any Button";
		// The prompt starts with an empty label; Start may later replace it with end-of-game text.
		// Its callback is StartMenuReveal.
		pressCommand = "";

		engagementScreenPrompt.NoSound = true;
		engagementScreenPrompt.Initialize_Menu(pressCommand, StartMenuReveal, null);
		// Each menu button gets its own confirm callback, with StopSelection as the second
		// handler; Feedback gets none.
		continueButton.Initialize_Menu("Continue", ContinueSelectionCallback, StopSelection);
		newGameButton.Initialize_Menu("New Game", NewGameSelectionCallback, StopSelection);
		loadGameButton.Initialize_Menu("Load Game", LoadGameSelectionCallback, StopSelection);

		settingsButton.Initialize_Menu("Settings", SettingsSelectionCallback, StopSelection);
		feedbackButton.Initialize_Menu("Feedback", FeedbackCallback, null);
		exitButton.Initialize_Menu("Exit", ExitSelectionCallback, StopSelection);

		UIManager.Instance.SetUIVisibility(false);

		MainMenuWasUsed = true;

		// The in-game canvas is hidden for the menu's lifetime, and OnDestroy puts its alpha back
		// to 1.
		UIManager.Instance.IngameCanvasGroup.alpha = 0.0f;

		Event_InputCancel.AddListener(UIEvent_InputCancel);
	}

	void OnDestroy ()
	{
		// Guards against UIManager being destroyed first during teardown.
		if (UIManager.Instance != null)
		{
			UIManager.Instance.IngameCanvasGroup.alpha = 1.0f;
		}
	}

	IEnumerator Start ()
	{
		Debug.Log("Main Menu Started");
		Event_InMainMenu.Run();
		Wytchwood.Engine.Instance.EnableInput();

		Wytchwood.Player.Instance.Character.StallMovementUntil = 0;

		// Polls every 0.01 seconds until the engine is initialized and the Rewired player exists;
		// everything below depends on both.
		while (!Wytchwood.Engine.Instance.IsInitialized || (Wytchwood.Player.Instance.PlayerInput.rwPlayer == null))
		{
			yield return new WaitForSeconds(0.01f);
		}

		rwPlayer = Wytchwood.Player.Instance.PlayerInput.rwPlayer;

		if (PlayerInput.CurrentInputMode == InputMode.KeyboardMouse)
		{
			CursorManager.Instance.SetCursorActive(true);
		}

		// With no slots, Continue and Load are deactivated before any reveal, so the fade-in
		// counts only the remaining buttons.
		saveSlots = SaveManager.Instance.FindSaveGameSlots();
		saveSlots.Sort();
		if (saveSlots.Count == 0)
		{
			continueButton.gameObject.SetActive(false);
			loadGameButton.gameObject.SetActive(false);
		}

		// Yielding on WaitForEngine holds the controller-map switch until StartMenu has run.
		if (!GameEngine.Instance.IsReady())
		{
			yield return StartCoroutine(WaitForEngine());
		}
		else
		{
			StartMenu();
		}

		Engine.Instance.SetControllerMap(ControllerMap.Menu, ControllerMap.Select);


		// After the game has ended, the prompt shows a thank-you message and Start does not begin
		// the reveal itself.
		if (Engine.Instance.EndedGame)
		{
			if (WytchBuildSettings.Instance.DemoMode)
			{
				engagementScreenPrompt.SetText("Thank you for playing the demo! Wytchwood will be out soon");
			}
			else
			{
				engagementScreenPrompt.SetText("Thank you for playing Wytchwood");
			}
		}


		// If the engaged path already ran OnMenuRevealEnd, this call returns at once because of
		// the played flag.
		if (!Engine.Instance.EndedGame)
		{
			StartMenuReveal();
		}
	}

	void StartMenu ()
	{
		acceptsInput = true;

		// Calls both end handlers at once: the overlay snaps to 0 and the menu becomes selectable
		// with the static backdrop.
		if (!waitingForEngagement)
		{
			OnEngagementScreenIntroEnd();
			OnMenuRevealEnd();
		}
		else
		{
			StartEngagementScreenIntro();
		}
	}

	IEnumerator WaitForEngine ()
	{
		// Keeps polling while either manager is missing or not ready; only then is it safe to
		// start the menu.
		while (SaveManager.Instance == null || PreferencesManager.Instance == null || !SaveManager.Instance.IsReady() || !PreferencesManager.Instance.IsReady())
		{
			yield return new WaitForSeconds(0.01f);
		}

		StartMenu();
	}


	//=============
	// Engagment Screen
	//=============
	void StartEngagementScreenIntro ()
	{
		playingEngagementScreenIntro = true;

		engagementScreenRoot.SetActive(true);
		engagementScreenEffects.SetActive(true);
		engagementScreenOverlay.gameObject.SetActive(true);

		// Kills any earlier intro sequence without completing it before building the new one.
		engagementScreenIntroTween.Kill(false);
		engagementScreenIntroTween = DOTween.Sequence();
		// Fades the overlay from its current alpha to 0 over 5 seconds; OnEngagementScreenIntroEnd
		// runs on completion or on skip.
		engagementScreenIntroTween.Append(engagementScreenOverlay.DOFade(0, 5));
		engagementScreenIntroTween.Play().OnComplete(OnEngagementScreenIntroEnd);

		if (!Engine.Instance.EndedGame)
		{
			// The reveal starts 1 second into the 5-second fade, and its own overlay fades then
			// take over.
			Invoke("StartMenuReveal", 1.0f);
		}
	}

	void OnEngagementScreenIntroEnd ()
	{
		playingEngagementScreenIntro = false;

		// Kill(false) stops the sequence without firing OnComplete, so the skip path sets the
		// final alpha itself.
		if (engagementScreenIntroTween != null && engagementScreenIntroTween.IsActive())
		{
			engagementScreenIntroTween.Kill(false);
		}

		engagementScreenOverlay.alpha = 0;
	}

	//=========
	// Menu Reveal
	//=========
	void StartMenuReveal ()
	{
		if (playingMenuRevealIntro || playedMenuRevealIntro)
		{
			return;
		}

		playingMenuRevealIntro = true;

		// Every button starts fully transparent so the reveal sequence can fade them in one by
		// one.
		foreach (UIButtonMenu button in menuButtonGroup.Buttons)
		{
			button.canvasGroup.alpha = 0;
		}

		revealMenuTween = DOTween.Sequence();

		// Title Screen fade out
		revealMenuTween.Append(engagementScreenRootCG.DOFade(0, 0.3f));

		// Overlay fade in
		Tween overlayFadeIn =
			engagementScreenOverlay
				.DOFade(1, 0.3f)
				.OnComplete(() =>
				{
					// Runs once the overlay is fully opaque, so swapping in the backdrop and
					// starting the pan happen out of sight.
					engagementScreenEffects.SetActive(false);

					backdrop.SetActive(true);

					backdropAnimator.Play("Pan Down");
				});

		revealMenuTween.Join(overlayFadeIn);

		// Hold for a few seconds, show some of the level
		float panDownDuration = GetPanDownAnimationDuration();
		// Both Joins below start at this interval's start, 0.3 seconds in. With a pan length D,
		// the overlay fades out while the buttons reveal over D, so the whole reveal lasts about
		// 0.3 + D.
		revealMenuTween.AppendInterval(panDownDuration);

		// Fade overlay away
		revealMenuTween.Join(engagementScreenOverlay.DOFade(0, 0.3f));
		revealMenuTween.Join(CreateMenuSelectionRevealTween(panDownDuration));

		revealMenuTween.Play().OnComplete(OnMenuRevealEnd);
	}

	Sequence CreateMenuSelectionRevealTween (float duration)
	{
		float visibleButtons = 0;
		float delay = 0;
		// The first fifth of the duration is a pause and the rest is split evenly. For example,
		// duration 5 with 4 visible buttons gives a 1-second wait and then four 1-second fades,
		// ending at 5 seconds.
		float delayMultiplier = duration - (duration / 5.0f);

		Sequence s = DOTween.Sequence();
		s.AppendInterval(duration / 5.0f);

		foreach (UIButtonMenu button in menuButtonGroup.Buttons)
		{
			// Only buttons active in the hierarchy are counted, which excludes Feedback when it is
			// disabled and Continue/Load when there are no saves.
			if (button.gameObject.activeInHierarchy)
			{
				visibleButtons++;
			}
		}

		delay = delayMultiplier / visibleButtons;

		foreach (UIButtonMenu button in menuButtonGroup.Buttons)
		{
			if (button.gameObject.activeInHierarchy)
			{
				s.Append(button.canvasGroup.DOFade(1, delay));

				visibleButtons++;
			}
		}

		return s;
	}

	float GetPanDownAnimationDuration ()
	{
		// Returns the length of the last clip named "Pan Down", or 0 if the controller has none,
		// in which case the hold interval is empty.
		float duration = 0.0f;
		RuntimeAnimatorController animatorController = backdropAnimator.runtimeAnimatorController;
		for (int i = 0; i < animatorController.animationClips.Length; ++i)
		{
			if (animatorController.animationClips[i].name == "Pan Down")
			{
				duration = animatorController.animationClips[i].length;
			}
		}

		return duration;
	}

	void OnMenuRevealEnd ()
	{
		playedMenuRevealIntro = true;
		playingMenuRevealIntro = false;

		// On the skip path the sequence is still running and is killed here; on normal completion
		// it has already finished.
		if (revealMenuTween != null && revealMenuTween.IsActive())
		{
			revealMenuTween.Kill(false);
		}

		engagementScreenRootCG.alpha = 0;
		engagementScreenOverlay.alpha = 0;

		// Selection is enabled only here, so the buttons cannot be chosen while the reveal is
		// playing.
		menuButtonGroup.EnableSelection(true, true);

		menuButtonGroup.SetAllVisible();

		engagementScreenOverlay.gameObject.SetActive(false);

		engagementScreenRoot.SetActive(false);
		backdrop.SetActive(true);
		backdropAnimator.Play("Static");

		// The flag is cleared so the next visit shows the normal screen; only the full build then
		// rolls the credits.
		if (Engine.Instance.EndedGame)
		{
			// We don't want to show it next time
			Engine.Instance.EndedGame = false;

			if (!WytchBuildSettings.Instance.DemoMode)
			{
				ShowCredits();
			}
		}
	}

	void Update ()
	{
		// Input info is refreshed before UpdateMenuInputs reads the Rewired player in the same
		// frame.
		Wytchwood.Player.Instance.PlayerInput.UpdateInputInfo();
		UpdateMenuInputs();

		if (Credits.gameObject.activeInHierarchy)
		{
			// Holding confirm or the left mouse button plays the credits at triple speed.
			if (rwPlayer.GetButton(ActionID.UIConfirm) || Input.GetMouseButton(0))
			{
				Credits.speed = 3.0f;
			}
			else
			{
				Credits.speed = 1.0f;
			}

			// The credits close on their own once their rect has scrolled above 3500 units, the
			// same as pressing cancel.
			if ((Credits.transform as RectTransform).anchoredPosition.y > 3500.0f)
			{
				StopCredits();
			}
		}
		
		UpdateIndicator();
	}

	void UpdateMenuInputs ()
	{
		if (rwPlayer == null)
		{
			return;
		}

		if (!acceptsInput)
		{
			return;
		}

		// The four excluded action ids still reach their own events below. Each check is
		// independent, so one frame can raise several events.
		if (rwPlayer.GetAnyButtonDown())
		{
			if (!(rwPlayer.GetButtonDown(0)
				|| rwPlayer.GetButtonDown(1)
				|| rwPlayer.GetButtonDown(113)
				|| rwPlayer.GetButtonDown(114)))
			{
				Event_InputAny.Run();
			}
		}

		if (rwPlayer.GetButtonDown(Rewired.ActionID.UISelectUp))
		{
			Event_InputSelectUp.Run();
		}
		if (rwPlayer.GetButtonDown(Rewired.ActionID.UISelectDown))
		{
			Event_InputSelectDown.Run();
		}
		if (rwPlayer.GetButtonDown(Rewired.ActionID.UISelectLeft))
		{
			Event_InputSelectLeft.Run();
		}
		if (rwPlayer.GetButtonDown(Rewired.ActionID.UISelectRight))
		{
			Event_InputSelectRight.Run();
		}

		if ((rwPlayer.GetButtonDown(Rewired.ActionID.UIConfirm)))
		{
			Event_InputConfirm.Run();
		}

		// Escape works as cancel alongside the mapped UICancel action.
		if ((rwPlayer.GetButtonDown(Rewired.ActionID.UICancel)) || Input.GetKeyDown(KeyCode.Escape))
		{
			Event_InputCancel.Run();
		}

		if (rwPlayer.GetButtonDown(Rewired.ActionID.Delete))
		{
			Event_InputDelete.Run();
		}
	}

	void StopSelection ()
	{
		// Hides the indicator and disables selection without changing currentSelectionIndex.
		indicator.gameObject.SetActive(false);
		
		menuButtonGroup.EnableSelection(false, false);
	}

	void ConfirmEngagement ()
	{
		// Clearing the flag ensures later inputs no longer count as engagement.
		Engine.Instance.Event_UserEngaged.Run();
		waitingForEngagement = false;
		engagementScreenPrompt.OnButtonDown();
	}

	void UpdateIndicator ()
	{
		// Hides the indicator when no group is shown or the index does not fit, for example a
		// stale index 4 after switching to a three-button group.
		if (ActiveButtonGroup == null || currentSelectionIndex == -1 || currentSelectionIndex >= ActiveButtonGroup.Buttons.Count)
		{
			indicator.gameObject.SetActive(false);
			return;
		}

		indicator.gameObject.SetActive(true);

		RectTransform activeRT = ActiveButtonGroup.Buttons[currentSelectionIndex].rectTransform;
		indicator.position = activeRT.position;
		// Matches the selected button's position and makes the indicator 100 units wider.
		indicator.sizeDelta = activeRT.sizeDelta + (Vector2.right * 100);
	}

	public void ContinueSelectionCallback ()
	{
		Debug.Log("Continue");
		menuButtonGroup.EnableSelection(false, true);
		
		fileSelector.ContinueMostRecentData();
	}

	public void NewGameSelectionCallback ()
	{
		menuButtonGroup.EnableSelection(false, true);
		

		// Slots are queried again; with none, slot 0 is created directly instead of opening the
		// selection screen.
		saveSlots = SaveManager.Instance.FindSaveGameSlots();
		if (saveSlots.Count == 0)
		{
			fileSelector.CreateNewData(0);
		}
		else
		{
			fileSelector.NewGameSelection();
		}
	}

	public void ShowCredits ()
	{
		menuButtonGroup.EnableSelection(false, true);

		Credits.gameObject.SetActive(true);
	}

	public void LoadGameSelectionCallback ()
	{
		menuButtonGroup.EnableSelection(false, true);

		fileSelector.LoadGameSelection();
	}

	public void SettingsSelectionCallback ()
	{
		menuButtonGroup.EnableSelection(false, true);

		// Hands navigation to the settings group; index 0 then selects its first button, because
		// ActiveButtonGroup now resolves to that group.
		MainMenuSettings.settingsButtonGroup.EnableSelection(true, true);

		ResetButtonSelection();
	}

	public void FeedbackCallback ()
	{
		Engine.Instance.ShowFeedbackForm(OnFeedbackFormOpen, OnFeedbackFormClose);

	}

	void OnFeedbackFormOpen ()
	{
		menuButtonGroup.EnableSelection(false, true);
		CursorManager.Instance.ShowSystemCursor(true);
	}

	void OnFeedbackFormClose ()
	{
		menuButtonGroup.EnableSelection(true, true);
		CursorManager.Instance.ShowSystemCursor(false);
	}

	public void ExitSelectionCallback ()
	{
		// Application.Quit is called only while the application is running.
		if (Application.isPlaying)
		{
			Application.Quit();
		}
	}

	public void ResetButtonSelection ()
	{
		SetButtonSelection(0);
	}

	public void SetButtonSelection (int index)
	{
		// Clears every highlight first; an index of -1 leaves them cleared and keeps the previous
		// currentSelectionIndex.
		ActiveButtonGroup.ResetAllButtons();

		if (index != -1)
		{
			currentSelectionIndex = index;
			ActiveButtonGroup.Buttons[currentSelectionIndex].OnButtonEnter();
		}
	}

	// Unity Events
	public void UIEvent_InputAny ()
	{
		// Only skip the engagement screen, not the menu reveal, we don't want to conflict with menu inputs
		if (waitingForEngagement)
		{
			// Each stage has its own check, so a single press can end the engagement wait, the
			// intro and a running reveal together.
			ConfirmEngagement();
		}

		if (playingEngagementScreenIntro)
		{
			OnEngagementScreenIntroEnd();
		}

		if (playingMenuRevealIntro)
		{
			// A reveal that is already playing jumps to its final state.
			OnMenuRevealEnd();
		}
	}

	UIButtonGroup ActiveButtonGroup
	{
		get
		{
			// Checks run in a fixed order (main, settings, graphics, audio), and the first group
			// whose root is active wins; null means none is shown.
			if (menuButtonsRoot.activeInHierarchy)
			{
				return menuButtonGroup;
			}

			if (MainMenuSettings.settingsButtonsRoot.activeInHierarchy)
			{
				return MainMenuSettings.settingsButtonGroup;
			}

			if (MainMenuSettings.Graphics.buttonsRoot.activeInHierarchy)
			{
				return MainMenuSettings.Graphics.graphicsButtonGroup;
			}

			if (MainMenuSettings.Audio.buttonsRoot.activeInHierarchy)
			{
				return MainMenuSettings.Audio.audioButtonGroup;
			}

			return null;
		}
	}

	void StopCredits ()
	{
		// The position is reset afterwards so the next showing scrolls from the start.
		Credits.gameObject.SetActive(false);

		menuButtonGroup.EnableSelection(true, true);

		(Credits.transform as RectTransform).anchoredPosition = Vector2.zero;
	}

	void UIEvent_InputCancel()
	{
		// Cancel is handled in priority order: credits first, then a focused remapping window,
		// then the first active settings group. On the main buttons it does nothing.
		if (Credits.gameObject.activeInHierarchy)
		{
			StopCredits();
			return;
		}

		if (MainMenuSettings.mapper.isOpen && MainMenuSettings.mapper.isFocused)
		{
			MainMenuSettings.mapper.Close(true);
			return;
		}

		if (MainMenuSettings.settingsButtonGroup.isActive)
		{
			MainMenuSettings.BackCallback();
			return;
		}
		else if (MainMenuSettings.Graphics.graphicsButtonGroup.isActive)
		{
			MainMenuSettings.Graphics.BackCallback();
			return;
		}
		else if (MainMenuSettings.Audio.audioButtonGroup.isActive)
		{
			MainMenuSettings.Audio.BackCallback();
			return;
		}
	}

	public void UIEvent_InputSelectUp ()
	{
		if (ActiveButtonGroup == null)
		{
			return;
		}

		// A direction of -1 moves up and +1 moves down; the group picks the resulting index.
		int nextIndex = ActiveButtonGroup.GetNextButtonIndex(currentSelectionIndex, -1);
		SetButtonSelection(nextIndex);
	}

	public void UIEvent_InputSelectDown ()
	{
		if (ActiveButtonGroup == null)
		{
			return;
		}

		int nextIndex = ActiveButtonGroup.GetNextButtonIndex(currentSelectionIndex, 1);
		SetButtonSelection(nextIndex);
	}

	public void UIEvent_InputSelectRight ()
	{
		if (ActiveButtonGroup == null || currentSelectionIndex == -1)
		{
			return;
		}

		// Left/right do nothing unless the selected button has a handler assigned.
		if (ActiveButtonGroup.Buttons[currentSelectionIndex].OnInputRight != null)
		{
			ActiveButtonGroup.Buttons[currentSelectionIndex].OnInputRight();
		}
	}

	public void UIEvent_InputSelectLeft ()
	{
		if (ActiveButtonGroup == null || currentSelectionIndex == -1)
		{
			return;
		}

		if (ActiveButtonGroup.Buttons[currentSelectionIndex].OnInputLeft != null)
		{
			ActiveButtonGroup.Buttons[currentSelectionIndex].OnInputLeft();
		}
	}

	public void UIEvent_InputConfirm ()
	{
		if (ActiveButtonGroup == null || currentSelectionIndex == -1)
		{
			return;
		}

		// Confirm acts on the button at currentSelectionIndex in whichever group is active.
		ActiveButtonGroup.Buttons[currentSelectionIndex].OnButtonDown();
	}
}
