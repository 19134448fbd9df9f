/*
 * Runs the book menu's four tabs and its opening and closing. Tab input from the UI manager cycles
 * through NextTab and PreviousTab, which turn a toggle on. SelectTab(int) moves UI focus to the
 * matching screen, but only while that toggle is on. Gaining focus shows the cover, freezes the
 * camera and opens either the journal on a newly added quest or the map.
 */
using System;
using DG.Tweening;
using MBEvents;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Wytchwood
{
	public class UIBook : UILayer
	{
		/// <summary>
		/// The declaration order fixes the indexes 0 to 3 used by SelectTab(int), GainFocus and the
		/// wrap-around in NextTab and PreviousTab.
		/// </summary>
		public enum Tab { Crafting, Inventory, Map, Journal }

		public static UIBook Instance { get; private set; }

		/// <summary>
		/// The starting point for cycling; it begins as Crafting, the enum's default value.
		/// </summary>
		Tab currentTab;

		public Toggle CraftingToggle;
		[FormerlySerializedAs("SackToggle")]
		public Toggle InventoryToggle;
		public Toggle MapToggle;
		public Toggle JournalToggle;
		public MBButton closeButton;

		public GameObject BookCoverGO;
		public GameObject BookContent;

		bool disabled;

		protected override void Awake()
		{
			// A second instance leaves the first as Instance and registers no input listeners.
			if (Instance != null)
				return;
			
			Instance = this;

			UIManager.Instance.Event_InputMenuShiftLeft.AddListener(UIEvent_TabLeftPrimary);
			UIManager.Instance.Event_InputMenuShiftRight.AddListener(UIEvent_TabRightPrimary);
			UIManager.Instance.Event_OnEnterBook.AddListener(UIManagerEvent_OnEnterBook);
		}

		void Start()
		{
			closeButton.gameObject.SetActive(false);
		}


		/// <summary>
		/// Only turns the toggle on and records the tab; focus is moved by SelectTab(int), not
		/// here.
		/// </summary>
		public void SelectTab(Tab tab)
		{
			if (disabled)
				return;

			switch (tab)
			{
				case Tab.Map:
					MapToggle.isOn = true;
					currentTab = Tab.Map;
					break;
				case Tab.Journal:
					JournalToggle.isOn = true;
					currentTab = Tab.Journal;
					break;
				case Tab.Inventory:
					InventoryToggle.isOn = true;
					currentTab = Tab.Inventory;
					break;
				case Tab.Crafting:
					CraftingToggle.isOn = true;
					currentTab = Tab.Crafting;
					break;
			}
		}

		/// <summary>
		/// An index whose toggle is off changes neither focus nor currentTab, yet the navigation
		/// sound below still plays unless the book is disabled.
		/// </summary>
		public void SelectTab(int tab)
		{
			if (disabled)
				return;

			switch ((Tab)tab)
			{
				case Tab.Map:
					if(MapToggle.isOn){
						UIManager.Instance.SetFocus(Focus.MAP);
						currentTab = Tab.Map;
					}
					break;
				case Tab.Journal:
					if (JournalToggle.isOn)
                    {
						UIManager.Instance.SetFocus(Focus.JOURNAL);
						currentTab = Tab.Journal;
					}
					break;
				case Tab.Inventory:
					if (InventoryToggle.isOn)
					{
						UIManager.Instance.SetFocus(Focus.SACK);
						currentTab = Tab.Inventory;
					}
					break;
				case Tab.Crafting:
					if (CraftingToggle.isOn)
                    {
						UIManager.Instance.SetFocus(Focus.NEWCRAFTING);
						currentTab = Tab.Crafting;
					}
					break;
			}
            
			WytchAudio.PlayUINavSound(gameObject);
		}

		void NextTab()
		{
			if (disabled)
				return;

			var tab = (int)currentTab;
			var tabCount = Enum.GetValues(typeof(Tab)).Length;

			// Wraps past the last tab: from Journal (3), 3 + 1 = 4 exceeds 4 - 1, so Crafting (0)
			// is selected.
			tab = tab + 1;
			if (tab > tabCount - 1)
				tab = 0;
            
			SelectTab((Tab)tab);
		}

		void PreviousTab()
		{
			if (disabled)
				return;

			var tab = (int)currentTab;
			var tabCount = Enum.GetValues(typeof(Tab)).Length;

			// Wraps before the first tab: from Crafting (0), 0 - 1 = -1, so Journal (4 - 1 = 3) is
			// selected.
			tab = tab - 1;
			if (tab < 0)
				tab = tabCount - 1;
            
			SelectTab((Tab)tab);
		}

		public void Enable()
		{
			disabled = false;
			CraftingToggle.interactable = true;
			InventoryToggle.interactable = true;
			MapToggle.interactable = true;
			JournalToggle.interactable = true;
		}

		public void Disable()
		{
			disabled = true;
			CraftingToggle.interactable = false;
			InventoryToggle.interactable = false;
			MapToggle.interactable = false;
			JournalToggle.interactable = false;
		}

		public override bool IsCurrentlyInFocus()
		{
			return base.IsCurrentlyInFocus();
		}

		public override void GainFocus()
		{
			base.GainFocus();
			Show();
			
			// The toggle is set before SelectTab(3) because that overload does nothing unless the
			// Journal toggle is on.
			if (UIGame.Instance.questInfoUpdate.NewQuestInteractTimerActive)
            {
				JournalToggle.isOn = true;
				SelectTab(3);
				UIJournal.Instance.SetSelectionFromQuest(UIGame.Instance.questInfoUpdate.GetQuestBeingAdded());
				UIGame.Instance.questInfoUpdate.EndQuestAdded();
			} else {
				// Otherwise the book opens on the Map tab (index 2), with its toggle turned on
				// first for the same reason.
				MapToggle.isOn = true;
				SelectTab(2);
			}
		}

		public override void LoseFocus()
		{
			base.LoseFocus();
		}

		public override void Show()
		{
			BookCoverGO.SetActive(true);
			Engine.Instance.Event_CameraFreeze.Run(true);
			closeButton.gameObject.SetActive(true);
		}

		public override void Hide()
		{
			BookCoverGO.SetActive(false);
			closeButton.gameObject.SetActive(false);
			Engine.Instance.Event_CameraFreeze.Run(false);
		}

		public override void SetControllerMaps()
		{
			base.SetControllerMaps();
		}

		public void UIEvent_CloseBook()
		{
			UIManager.Instance.SetFocus(Focus.GAME);
		}

		void UIEvent_TabLeftPrimary()
		{
			PreviousTab();
		}

		void UIEvent_TabRightPrimary()
		{
			NextTab();
		}

		void UIManagerEvent_OnEnterBook()
		{
		}
	}
}
