/*
 * Shows a world item container's contents in a storage panel that slides in over a fading overlay.
 * The engine's open-container event lays out and fills the panel and stores the container. Gaining
 * focus pauses the game and animates the panel in. Losing focus releases the container and
 * animates it out. Cancel input returns focus to the game unless the close check refuses.
 */
using DG.Tweening;
using MBEvents;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
	/// <summary>
	/// This layer displays the contents of an opened item container
	/// </summary>
	public class UIContainer : UILayer
	{
		/// <summary>
		/// Queried by UIEvent_Cancel; a false result keeps the container open.
		/// </summary>
		public static MBEvents.MBEventReturn<bool> Event_CanCloseContainer { get; } = new MBEventReturn<bool>(true,true);
		public static UIContainer Instance { get; private set; }

		// COMPONENTS
		//--------------------------------------------------------------------------------

		public Image Overlay;
		public ItemContainer currentContainer;
		public StoragePanel StoragePanel;

		public GameObject SpellBookClosed;
		public ItemBar itemBar;

		Tweener overlayTweener;
		Tweener panelTweener;

		

		//--------------------------------------------------------------------------------

		protected override void Awake()
		{
			base.Awake();

			// Only the first instance registers listeners and takes the game layer's item bar.
			if (Instance == null)
			{
				Instance = this;

				itemBar = UIManager.Instance.GameLayer.ItemBar;

				UIManager.Instance.Event_InputCancel.AddListener(UIEvent_Cancel);

				Engine.Instance.Event_PlayerOpenContainer.AddListener(WorldEvent_PlayerOpenContainer);
			}
		}

		// EVENTS
		//--------------------------------------------------------------------------------

		public void UIEvent_Cancel()
		{
			if (!IsCurrentlyInFocus())
				return;
			
			// The cancel sound plays before the close check, so it is heard even when closing is
			// refused.
			WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
			if (!Event_CanCloseContainer.Run())
				return;
			
			UIManager.Instance.SetFocus(Focus.GAME);

			if (UIInspector.Instance.InspectorCard.isActiveAndEnabled)
				UIInspector.Instance.InspectorCard.gameObject.SetActive(false);

			itemBar.IsDirty = true;
		}

		public void WorldEvent_PlayerOpenContainer(ItemContainer container)
		{
			// A constraint other than these three leaves the panel layout as it was.
			if (container.LayoutOption == GridLayoutGroup.Constraint.FixedColumnCount)
			{
				StoragePanel.LayoutByColumns(container.UINumColumns);
			}
			else if (container.LayoutOption == GridLayoutGroup.Constraint.FixedRowCount)
			{
				StoragePanel.LayoutByRows(container.UINumRows);
			}
			else if (container.LayoutOption == GridLayoutGroup.Constraint.Flexible)
			{
				StoragePanel.LayoutFlexible();
			}

			// LoseFocus uses this reference, so this event must come before focus is lost.
			currentContainer = container;
			StoragePanel.SetFromInventory(container.Inventory);

			string title = "";
			// Containers without an Entity component get an empty title.
			var e = container.GetComponent<Entity>();
			if (e != null)
			{
				title = e.GetDisplayNameLocalized();
			}

			StoragePanel.SetTitle(title);
		}


		//--------------------------------------------------------------------------------

		public override void GainFocus()
		{
			base.GainFocus();
			Show();
			
			Engine.Instance.Event_GamePaused.Run();

			Engine.Instance.Event_UnfocusCamera.Run(false);

			WytchAudio.PostEvent("OpenContainer", gameObject);
			StoragePanel.GainFocus();			

			// Running tweens are completed first so old and new tweens never both drive the
			// overlay colour or panel position.
			if (overlayTweener != null && overlayTweener.IsActive())
				overlayTweener.Complete();

			if (panelTweener != null && panelTweener.IsActive())
				panelTweener.Complete();

			overlayTweener = DOTween.To(() => Overlay.color,
								x => Overlay.color = x,
								Engine.Instance.UISettings.OverlayOnColor,
								0.4f)
							.SetUpdate(true);

			// Only the panel's x moves, to the on-screen offset, while y keeps its value.
			// SetUpdate(true) lets both tweens run while the game is paused.
			panelTweener = DOTween.To(() => StoragePanel.RectTransform.anchoredPosition,
								x => StoragePanel.RectTransform.anchoredPosition = x,
								new Vector2(Engine.Instance.UISettings.ContainerOnscreenOffset,
								StoragePanel.RectTransform.anchoredPosition.y),
								0.2f)
							.SetEase(Ease.OutBack)
							.SetUpdate(true);
		}

		public override void LoseFocus()
		{
			base.LoseFocus();

			StoragePanel.LoseFocus();

			Engine.Instance.Event_FocusCamera.Run(false);

			if (UIManager.Instance.CursorLayer.IsSwapping)
				StoragePanel.CancelCursorSwap();

			// Needs the container stored by WorldEvent_PlayerOpenContainer; the reference is
			// cleared once its interaction is reset.
			currentContainer.SetContainerInteraction();
			currentContainer = null;

			if (overlayTweener != null && overlayTweener.IsActive())
				overlayTweener.Complete();

			if (panelTweener != null && panelTweener.IsActive())
				panelTweener.Complete();

			// Hide runs only when the 0.4 second fade ends, so the panel stays visible while it
			// slides out.
			overlayTweener = DOTween.To(() => Overlay.color,
						x => Overlay.color = x,
						Engine.Instance.UISettings.OverlayOffColor,
						0.4f)
						.OnComplete(()=>Hide())
						.SetUpdate(true);

			panelTweener = DOTween.To(() => StoragePanel.RectTransform.anchoredPosition,
						x => StoragePanel.RectTransform.anchoredPosition = x,
						new Vector2(Engine.Instance.UISettings.ContainerOffscreenOffset,
						StoragePanel.RectTransform.anchoredPosition.y),
						0.2f)
						.SetUpdate(true);
		}

		public void PopSpellbook()
		{
			// Shakes the closed spellbook only while it is active in the hierarchy.
			if (!SpellBookClosed.activeInHierarchy)
				return;
			
			SpellBookClosed.transform.DOShakeScale(0.5f, 0.5f, 10, 90, true).SetUpdate(true);
		}
	}
}
