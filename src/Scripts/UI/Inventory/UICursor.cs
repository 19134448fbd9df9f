/*
 * Shows a floating slot that follows the selected UI element and displays what the cursor's own
 * inventory holds in its first slot. Awake fills that inventory with empty slots, ShowCursor and
 * HideCursor move and tween the slot's inner container, and view refreshes are deferred through
 * IsDirty to the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using DG.Tweening;
using TMPro;
using Wytchwood.Extensions;

namespace Wytchwood
{
	public class UICursor : UILayer
	{
		#region Data members
		private Inventory inventory;
		private Vector2 miniSlotOffset = new Vector2(40f, 40f);
		#endregion

		#region Variables
		private Tweener slotPosTweener;
		private Tweener slotPickupTweener;
		private RectTransform itemSlotRect;

		public Inventory Inventory { get {return inventory;}}
		public RectTransform SlotOnCursor;
		/// <summary>
		/// Slot 0 is the carried stack, so Awake must have added at least one slot before this is
		/// read.
		/// </summary>
		public InventorySlot CursorSlot { get {return inventory.Slots[0];}}
		public InventorySlot ReturnSlot {get; set;} 
		public bool IsDirty {get; set;}
		/// <summary>
		/// HideCursor reads this to pick its closing animation.
		/// </summary>
		public bool IsSwapping {get {return !CursorSlot.IsEmpty;}}
		#endregion

		#region MonoBehaviour
		override protected void Awake()
		{
            base.Awake();
			inventory = GetComponent<Inventory>();
			SlotOnCursor.gameObject.SetActive(false);
			itemSlotRect = SlotOnCursor.Find("slot_container").GetComponent<RectTransform>();

			for(int i = 0; i < MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.CursorInventoryCapacity; i++)
            {
				inventory.Slots.Add(new InventorySlot(inventory, i));
			}
		}

		override protected void Update()
		{
            base.Update();

			// Callers and tween callbacks only set the flag, so the view is rebuilt at most once
			// per frame.
			if(IsDirty)
			{
				OnIsDirty();
				IsDirty = false;
			}
		}

		private void OnIsDirty()
		{
			SetSlotView(inventory.Slots[0]);
		}
		#endregion

		#region Private methods
		private void SetSlotView(InventorySlot slot)
		{
			Image slotImage = SlotOnCursor.Find("slot_container/item_slot/icon").GetComponent<Image>();
			TextMeshProUGUI slotAmount = SlotOnCursor.GetComponentInChildren<TextMeshProUGUI>();
			slotImage.enabled = !slot.IsEmpty;
			slotImage.sprite = slot.IsEmpty ? null : slot.Item.Sprite;
			slotAmount.text = slot.IsEmpty ? "" : slot.Quantity.ToString();
		}
		#endregion

		#region Public methods
		public void SetCursorPos(RectTransform sourceRect, bool warp = false)
		{
			Vector2 targetPos = sourceRect.SwitchToRectTransform(SlotOnCursor);

			// Finishing the running tween first keeps two tweens from writing anchoredPosition at
			// once.
			if(slotPosTweener != null && slotPosTweener.IsActive())
			{
				slotPosTweener.Complete();
			}

			if(warp)
			{
				SlotOnCursor.anchoredPosition = targetPos;
				return;
			}
			
			// SetUpdate(true) makes the 0.15 s move ignore Time.timeScale, so it still runs while
			// the game is paused.
			slotPosTweener = DOTween.To(() => SlotOnCursor.anchoredPosition, x => SlotOnCursor.anchoredPosition = x, targetPos, 0.15f)
				.SetUpdate(true);
		}

		public override void Show(){}

		public override void Hide(){}

		public override void SetControllerMaps(){}
		#endregion

		public void ShowCursor(RectTransform sourceRect)
		{
			SlotOnCursor.gameObject.SetActive(true);
			// Warping places the slot on the source before it appears, so it does not slide in
			// from an old position.
			SetCursorPos(sourceRect, true);
			IsDirty = true;

			// Offset the fake slot rect.
			DOTween.To(() => itemSlotRect.anchoredPosition, x => itemSlotRect.anchoredPosition = x, miniSlotOffset, 0.15f)
				.SetUpdate(true);
			// Together with the previous tween, moves the inner slot by 40 on each axis and
			// shrinks it to 75%.
			DOTween.To(() => itemSlotRect.localScale, x => itemSlotRect.localScale = x, new Vector3(0.75f, 0.75f, 1f), 0.15f)
				.SetUpdate(true);
		}

		public void HideCursor()
		{
			Vector2 offset = Vector2.zero;
			Vector3 scaleTo = Vector3.one;

			// A carried item keeps its offset and shrinks to nothing; otherwise the slot returns
			// to the origin at full size.
			if(IsSwapping)
			{
				offset = itemSlotRect.anchoredPosition;
				scaleTo = Vector2.zero;
			}

			DOTween.To(() => itemSlotRect.localScale, x => itemSlotRect.localScale = x, scaleTo, 0.15f)
				.SetUpdate(true);
			DOTween.To(() => itemSlotRect.anchoredPosition, x => itemSlotRect.anchoredPosition = x, offset, 0.15f)
				.SetUpdate(true)
				.OnComplete(() => {
					// Refresh and deactivation wait until the position tween ends.
					IsDirty = true;
					SlotOnCursor.gameObject.SetActive(false);
				});
			
		}
	}
}
