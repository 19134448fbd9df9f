/*
 * A pause menu that pauses the game when it gains focus. It subscribes to UIManager's navigation
 * events, raises the pause and camera-freeze events, fades the menu in, and enables the buttons
 * once the fade ends. Navigation and confirm go to whichever button group's root is active: the
 * main buttons or the settings, graphics or audio submenus. The single currentSelectionIndex is
 * shared by all of these groups and indexes into whichever one is active. Cancel backs out one
 * submenu level per press; from the main group it fades the menu out, unfreezes the camera and
 * hands focus back to the game.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using MBEvents;
using TMPro;
using UnityEngine.SceneManagement;

namespace Wytchwood
{
	public class UIMenuV2 : UILayer, MenuSetIndexInterface
	{
		[Header("References")]
		public CanvasGroup menuRoot;
		public TextMeshProUGUI menuHeaderText;
		public RectTransform indicator;
		public CanvasGroup blackoutOverlay;

		[Header("Button Menu Roots")]
		public GameObject menuButtonsRoot;
		public MainMenuSettings MainMenuSettings;

		[Header("Main Menu Buttons")]
		public UIButtonMenu resumeButton;
		public UIButtonMenu settingsButton;
		public UIButtonMenu feedbackButton;
		public UIButtonMenu exitButton;

		public UIButtonGroup menuButtonGroup { get; private set; }
		public int currentSelectionIndex = 0;

		public GameObject CurrSelections;

		Sequence revealMenuTween;
		Sequence fadeOutTween;
		double openedTime;

		public bool AcceptsInput { get; set; }

		/// <summary>
		/// Binds each label to its callback, then adds the buttons in the order resume, settings,
		/// feedback, exit, so Continue is index 0.
		/// </summary>
		protected override void Awake()
		{
			// Run awake from UILayer.cs
			base.Awake();

			// Buttons
			resumeButton.Initialize_Menu(
				"Continue",
				ResumeSelectionCallback
			);
			settingsButton.Initialize_Menu(
				"Settings",
				SettingsSelectionCallback
			);
			// Feedback only gets a callback in closed-beta or demo builds that don't hide it;
			// otherwise it is deactivated, yet it is still added to the group below at index 2.
			if(WytchBuildSettings.Instance.ClosedBetaMode || WytchBuildSettings.Instance.DemoMode)
			{
				if(!WytchBuildSettings.Instance.HideFeedback)
				{
					feedbackButton.Initialize_Menu(
						"Feedback",
						FeedbacktSelectionCallback
					);
				}
				else
				{
					feedbackButton.gameObject.SetActive(false);
				}
			}
			else
			{
				feedbackButton.gameObject.SetActive(false);
			}
			exitButton.Initialize_Menu(
				"Exit",
				ExitSelectionCallback
			);

			// Create the button group
			menuButtonGroup = new UIButtonGroup();
			// The group's selection callback highlights the first button.
			menuButtonGroup.OnSelection = ResetButtonSelection;
			menuButtonGroup.GameObjectRoot = menuButtonsRoot;
			menuButtonGroup.AddButton(resumeButton);
			menuButtonGroup.AddButton(settingsButton);
			menuButtonGroup.AddButton(feedbackButton);
			menuButtonGroup.AddButton(exitButton);
		}

		/// <summary>
		/// Roots are checked in priority order and the first active one wins; null means no group
		/// is visible, which each input handler checks before indexing.
		/// </summary>
		public UIButtonGroup ActiveButtonGroup
		{
			get
			{
				if(menuButtonsRoot.activeInHierarchy)
				{
					return menuButtonGroup;
				}
				else if(MainMenuSettings.settingsButtonsRoot.activeInHierarchy)
				{
					return MainMenuSettings.settingsButtonGroup;
				}
				else if(MainMenuSettings.Graphics.buttonsRoot.activeInHierarchy)
				{
					return MainMenuSettings.Graphics.graphicsButtonGroup;
				}
				else if(MainMenuSettings.Audio.buttonsRoot.activeInHierarchy)
				{
					return MainMenuSettings.Audio.audioButtonGroup;
				}
				return null;
			}
		}

		public override void GainFocus()
		{
			// Run gain focus from UILayer.cs
			base.GainFocus();

			// Register UI events
			UIManager.Instance.Event_InputSelectUp.AddListener(UIEvent_SelectUp);
			UIManager.Instance.Event_InputSelectDown.AddListener(UIEvent_SelectDown);
			UIManager.Instance.Event_InputSelectLeft.AddListener(UIEvent_SelectLeft);
			UIManager.Instance.Event_InputSelectRight.AddListener(UIEvent_SelectRight);
			UIManager.Instance.Event_InputConfirm.AddListener(UIEvent_Confirm);
			UIManager.Instance.Event_InputCancel.AddListener(UIEvent_Cancel);
			// The pause input shares the cancel handler, so pressing it while open behaves like
			// cancel.
			UIManager.Instance.Event_InputMenuPause.AddListener(UIEvent_Cancel);

			// Camera freeze is undone by the Run(false) calls in ExitMenuResume and ExitGame.
			Engine.Instance.Event_GamePaused.Run();
			Engine.Instance.Event_CameraFreeze.Run(true);
			blackoutOverlay.alpha = 0;

			Show();
			AcceptsInput = true;
			// Unscaled real time is recorded so Update ignores its button for the first 0.1 s
			// after opening.
			openedTime = Time.realtimeSinceStartup;
		}

		public override void LoseFocus()
		{
			// Hides at once without a fade; each listener added in GainFocus must be removed here,
			// or handlers would stack on the next open.
			menuRoot.gameObject.SetActive(false);
			blackoutOverlay.alpha = 0;

			// Unregister UI events
			UIManager.Instance.Event_InputSelectUp.RemoveListener(UIEvent_SelectUp);
			UIManager.Instance.Event_InputSelectDown.RemoveListener(UIEvent_SelectDown);
			UIManager.Instance.Event_InputSelectLeft.RemoveListener(UIEvent_SelectLeft);
			UIManager.Instance.Event_InputSelectRight.RemoveListener(UIEvent_SelectRight);
			UIManager.Instance.Event_InputConfirm.RemoveListener(UIEvent_Confirm);
			UIManager.Instance.Event_InputCancel.RemoveListener(UIEvent_Cancel);
			UIManager.Instance.Event_InputMenuPause.RemoveListener(UIEvent_Cancel);
			base.LoseFocus();
		}

		public override void Show()
		{
			base.Show();
			menuRoot.gameObject.SetActive(true);
			RevealMenu();
		}

		/// <summary>
		/// Clears the highlight with -1, then kills any running reveal so two fades don't fight. It
		/// fades in over 0.2 s and enables the buttons only in OnComplete, so nothing is selectable
		/// mid-fade.
		/// </summary>
		void RevealMenu()
		{
			menuRoot.alpha = 0;

			SetButtonSelection(-1);

			revealMenuTween?.Kill();
			// SetUpdate(true) runs the sequence on unscaled time, so it still plays while the game
			// is paused.
			revealMenuTween = DOTween.Sequence()
				.SetUpdate(true)
				.Append(menuRoot.DOFade(1, 0.2f));
			revealMenuTween.Play()
				.OnComplete(StartButtons);
		}

		/// <summary>
		/// Disables the buttons and reuses the revealMenuTween slot, which cancels an unfinished
		/// reveal. Once alpha reaches 0, the callback runs and then the camera unfreezes.
		/// </summary>
		void ExitMenuResume(TweenCallback callback = null)
		{
			StopButtons();
			menuRoot.alpha = 1;
			revealMenuTween?.Kill();
			revealMenuTween = DOTween.Sequence()
				.SetUpdate(true)
				.Append(menuRoot.DOFade(0, 0.2f));
			revealMenuTween.Play()
				.OnComplete(() =>
			{
				callback();
				Engine.Instance.Event_CameraFreeze.Run(false);
			});
		}

		/// <summary>
		/// Fades the blackout overlay to opaque over 0.5 s and holds it for 1 s before the callback
		/// and camera unfreeze.
		/// </summary>
		void ExitMenuFadeout(TweenCallback callback = null)
		{
			StopButtons();
			blackoutOverlay.alpha = 0;

			fadeOutTween?.Kill();
			fadeOutTween = DOTween.Sequence()
				.SetUpdate(true)
				.Append(blackoutOverlay.DOFade(1, 0.5f))
				.AppendInterval(1.0f);
			fadeOutTween.Play()
				.OnComplete(() =>
			{
				callback();
				Engine.Instance.Event_CameraFreeze.Run(false);
			});
		}

		void StartButtons()
		{
			menuButtonGroup.EnableSelection(true, true);
		}

		void StopButtons()
		{
			menuButtonGroup.EnableSelection(false, true);
		}

		public void ResetButtonSelection()
		{
			SetButtonSelection(0);
		}

		/// <summary>
		/// Clears every button in the active group; unless index is -1, clamps it to the last
		/// button and highlights it. With 4 buttons, 7 becomes 3; -1 only clears and leaves
		/// currentSelectionIndex unchanged.
		/// </summary>
		public void SetButtonSelection(int index)
		{
			if(ActiveButtonGroup != null)
			{
				ActiveButtonGroup.ResetAllButtons();
			}

			if(index != -1 && ActiveButtonGroup != null)
			{
				index = index >= ActiveButtonGroup.Buttons.Count ? ActiveButtonGroup.Buttons.Count - 1 : index;

				currentSelectionIndex = index;
				ActiveButtonGroup.Buttons[currentSelectionIndex].OnButtonEnter();
			}
		}

		protected override void Update()
		{
			base.Update();

			UpdateIndicator();

			// Requires a visible group, more than 0.1 s since opening, and button 50 pressed this
			// frame; runs cancel handling and then BackToGame.
			if(ActiveButtonGroup != null && openedTime < (Time.realtimeSinceStartup - 0.1f) && PlayerInput.Instance.rwPlayer.GetButtonDown(50))
			{
				UIEvent_Cancel();
				BackToGame();
			}
		}

		private void UpdateIndicator()
		{
			// The shared index can exceed the current group's size after switching groups, so
			// out-of-range values hide the indicator instead of indexing.
			if(ActiveButtonGroup == null || currentSelectionIndex == -1 || currentSelectionIndex >= ActiveButtonGroup.Buttons.Count)
			{
				indicator.gameObject.SetActive(false);
				return;
			}
			else
			{
				indicator.gameObject.SetActive(true);
			}
			RectTransform target = ActiveButtonGroup.Buttons[currentSelectionIndex].rectTransform;
			indicator.transform.position = target.transform.position;
			// Follows the target's position and height, 100 units wider than the button.
			indicator.sizeDelta = target.sizeDelta + Vector2.right * 100;
		}

		void ResumeSelectionCallback()
		{
			BackToGame();
		}

		/// <summary>
		/// SetButtonSelection(0) acts on whatever ActiveButtonGroup resolves to at this moment.
		/// </summary>
		void SettingsSelectionCallback()
		{
			menuButtonGroup.EnableSelection(false, true);
			MainMenuSettings.settingsButtonGroup.EnableSelection(true, true);
			SetButtonSelection(0);
		}

		void ExitSelectionCallback()
		{
			// Blocks repeat confirms before the loading screen fades in with ExitGame as its
			// completion callback.
			exitButton.isInteractable = false;
			UIManager.Instance.LoadingScreen.gameObject.SetActive(true);
			UIManager.Instance.LoadingScreen.FadeInLoadingScreen(ExitGame, 0f);
		}

		public void FeedbacktSelectionCallback()
		{
			Engine.Instance.ShowFeedbackForm(OnFeedbackFormOpen, OnFeedbackFormClose);
		}

		/// <summary>
		/// While the feedback form is open, menu buttons are disabled and the system cursor is
		/// shown; closing the form reverses both.
		/// </summary>
		private void OnFeedbackFormOpen()
		{
			menuButtonGroup.EnableSelection(false, true);
			CursorManager.Instance.ShowSystemCursor(true);
		}

		private void OnFeedbackFormClose()
		{
			menuButtonGroup.EnableSelection(true, true);
			CursorManager.Instance.ShowSystemCursor(false);
		}

		private void ExitGame()
		{
			// In the MainMenu scene this returns without saving or quitting.
			if(SceneManager.GetActiveScene().name == "MainMenu")
			{
				return;
			}
			StopButtons();
			Engine.Instance.Event_CameraFreeze.Run(false);
			// Focus returns to the game and data is saved before QuitToMainMenu.
			UIManager.Instance.SetFocus(Focus.GAME);
			SaveManager.Instance.SaveGameData();
			Engine.Instance.QuitToMainMenu();
		}

		void UIEvent_SelectUp()
		{
			if(ActiveButtonGroup != null)
			{
				// The step is -1 for up and +1 for down; the result then goes through
				// SetButtonSelection for clamping.
				int nextIndex = ActiveButtonGroup.GetNextButtonIndex(currentSelectionIndex, -1);
				SetButtonSelection(nextIndex);
			}
		}

		void UIEvent_SelectDown()
		{
			// Down and confirm, unlike up, also require the group to be active.
			if(ActiveButtonGroup == null || !ActiveButtonGroup.isActive)
			{
				return;
			}
			int nextIndex = ActiveButtonGroup.GetNextButtonIndex(currentSelectionIndex, 1);
			SetButtonSelection(nextIndex);
		}

		void UIEvent_SelectLeft()
		{
			// Left and right don't move the selection; they go to the selected button's optional
			// handlers.
			if(ActiveButtonGroup != null && currentSelectionIndex != -1 && ActiveButtonGroup.Buttons[currentSelectionIndex].OnInputLeft != null)
			{
				ActiveButtonGroup.Buttons[currentSelectionIndex].OnInputLeft();
			}
		}

		void UIEvent_SelectRight()
		{
			if(ActiveButtonGroup != null && currentSelectionIndex != -1 && ActiveButtonGroup.Buttons[currentSelectionIndex].OnInputRight != null)
			{
				ActiveButtonGroup.Buttons[currentSelectionIndex].OnInputRight();
			}
		}

		void UIEvent_Confirm()
		{
			if(ActiveButtonGroup == null || !ActiveButtonGroup.isActive)
			{
				return;
			}

			// -1 means nothing is highlighted, as during the reveal fade.
			if(currentSelectionIndex == -1)
			{
				return;
			}
			ActiveButtonGroup.Buttons[currentSelectionIndex].OnButtonDown();
		}

		/// <summary>
		/// Fades the menu out, then gives focus back to the game.
		/// </summary>
		void BackToGame()
		{
			ExitMenuResume(()=>
			{
				UIManager.Instance.SetFocus(Focus.GAME);
			});
		}

		void UIEvent_Cancel()
		{
			// Unwinds one level per press: a focused open mapper closes first, then settings,
			// graphics and audio each go back. The menu closes only when the main group is active;
			// if no group is active, cancel is ignored.
			if(MainMenuSettings.mapper.isOpen && MainMenuSettings.mapper.isFocused)
			{
				MainMenuSettings.mapper.Close(true);
				return;
			}
			else if(MainMenuSettings.settingsButtonGroup.isActive)
			{
				MainMenuSettings.BackCallback();
				return;
			}
			else if(MainMenuSettings.Graphics.graphicsButtonGroup.isActive)
			{
				MainMenuSettings.Graphics.BackCallback();
				return;
			}
			else if(MainMenuSettings.Audio.audioButtonGroup.isActive)
			{
				MainMenuSettings.Audio.BackCallback();
				return;
			}
			else if(!menuButtonGroup.isActive)
			{
				return;
			}

			BackToGame();
		}
	}
}
