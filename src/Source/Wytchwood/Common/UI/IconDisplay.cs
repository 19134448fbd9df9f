/*
 * Drives one UI slot that shows an inventory item, entity or recipe. SetValues looks up the
 * InventoryItem, Entity and Recipe components from whichever one it is given, stores them, and
 * passes the item to SetDisplay to fill the name, icon and lore fields. A null argument goes to
 * SetDefaultDisplay, which blanks the slot and marks it empty but selectable. Separate setters
 * change the amount badge, notification ping, material and border sprites without touching the
 * stored references. SetActiveDisplay, the selected branch of SetSelected and SetHighlighted use
 * their references without null checks, so those must be assigned before they are called.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace Wytchwood
{
	public class IconDisplay : MonoBehaviour
	{
		/// <summary>
		/// Slot position set through SetIndex; only this class and its subclasses can change it.
		/// </summary>
		public int index { get; protected set; }	

		#region Reference Variables
		[Header("Component References")]
			public RectTransform iconRectTransform;
			public RectTransform borderRectTransform;
			public RectTransform highlightBorder;	
			public Image borderImage;	
			public Image highlightBorderImage;	
			public Sprite selectedSprite;	
			public Sprite deselectedSprite;	
			public Sprite selectedUnteractableSprite;	
			public Sprite deselectedUninteractableSprite;	

		[Header("Information References")]
			public TextMeshProUGUI displayText;
			public TextMeshProUGUI displayLore;

		[Header("ItemInfo")]
			public Image displayIcon;
			public RectTransform displayIconRect;
		[Space]
			public RectTransform displayAmountRect;
			public TextMeshProUGUI displayAmount;	

		[Space]
			public NotificationPing notification;

		[Header("Buttons")]
			public MBButton mbButton;

		[Header("Item State Materials")]
			public Material activeMaterial;
			public Material deactiveMaterial;
		#endregion

		#region Runtime Variables


		/// <summary>
		/// Components of the shown object, set together by SetValues and cleared by ResetIcon or
		/// ClearReferences; any of them may be null when the object lacks that component.
		/// </summary>
		protected InventoryItem currentItem;
		protected Entity currentEntity;
		protected Recipe currentRecipe;

		// Flags.
		[Tooltip("True when hovered via cursor")]
		public bool isSelectedViaCursor;
		[Tooltip("True when button is visible and selectable")]
		public bool active;
		[Tooltip("True when selected")]
		public bool selectable;
		[Tooltip("True when there is no informationSource")]
		public bool isEmpty;

		/// <summary>
		/// Record the last SetSelected and SetHighlighted calls; only subclasses can read them.
		/// </summary>
		protected bool selected;	
		protected bool highlighted;	

		Sequence notificationAnim;	
		#endregion

		public Recipe CurrentRecipe
		{ get { return currentRecipe; } }
		public InventoryItem CurrentItem
		{ get { return currentItem; } }
		public Entity CurrentEntity
		{ get { return currentEntity; } }

		// --------------------------
		#region Lifecycle
		// --------------------------	
		public virtual void SetIndex(int buttonIndex)
		{
			index = buttonIndex;
		}	

		/// <summary>
		/// Returns the slot to a blank, inactive, non-selectable state, unlike SetDefaultDisplay,
		/// which leaves it selectable and empty; the icon sprite is not changed.
		/// </summary>
		public virtual void ResetIcon()
		{
			if (displayText)
			{
				displayText.text = "";
			}	
			if (displayLore)
			{
				displayLore.text = "";
			}		

			if (displayAmountRect)
			{
				displayAmount.text = "999";
			}		

			currentItem = null;	
			currentRecipe = null;
			currentEntity = null;	
			isSelectedViaCursor = false;	
			selectable = false;		
 			active = false;
			isEmpty = false;	
		}	

		/// <summary>
		/// Writes the name, icon and lore only when item and its Entity exist, and otherwise leaves
		/// the earlier labels in place. No references are stored here, so SetValues is the call
		/// that keeps CurrentItem in step with the display.
		/// </summary>
		public virtual void SetDisplay(InventoryItem item)
		{
			if (item && item.Entity != null)
			{
				if (displayText != null)
				{
					displayText.text = item.Entity.GetDisplayNameLocalized();
				}	


				if (displayIcon != null)
				{
					displayIcon.sprite = item.Sprite;
				}	
				
				if (displayLore != null)
				{
					displayLore.text = item.Entity.GetLoreLocalized();
				}
			}	

			// Cleared even when nothing above was written.
			isEmpty = false;	
		}	

		public virtual void SetValues(Entity entity)
		{
			if (entity==null)
			{
				SetDefaultDisplay();
				return;
			}	

			// Either lookup may return null; for example, an Entity with no Recipe leaves
			// CurrentRecipe null while the item display still fills.
			InventoryItem item = entity.GetComponent<InventoryItem>();
			Recipe recipe = entity.GetComponent<Recipe>();	

			currentEntity = entity;	
			currentItem = item;
			currentRecipe = recipe;	

			// If the entity has no InventoryItem, SetDisplay receives null and only clears
			// isEmpty, so the old labels stay.
			SetDisplay(item);	
		}	

		public virtual void SetValues(InventoryItem item)
		{
			if (item==null)
			{
				SetDefaultDisplay();
				return;
			}	

			Entity entity = item.GetComponent<Entity>();
			Recipe recipe = item.GetComponent<Recipe>();	

			currentEntity = entity;	
			currentItem = item;
			currentRecipe = recipe;	

			SetDisplay(item);	
		}	

		public virtual void SetDefaultDisplay()
		{
			if (displayText)
			{
				displayText.text = "";
			}	
			if (displayIcon)
			{
				displayIcon.sprite = null;
			}
			if (displayLore)
			{
				displayLore.text = "";
			}	

			selectable = true;	
			isEmpty = true;
		}	

		/// <summary>
		/// Shows any text and sprite, not tied to an item; the stored references are not touched,
		/// so CurrentItem may still point at an earlier object.
		/// </summary>
		public virtual void SetCustomDisplay(string customDisplayText = "", string customDisplayLore = "", Sprite customIcon = null)
		{
			if (displayText)
			{
				displayText.text = customDisplayText;
			}	
			if (displayIcon)
			{
				displayIcon.sprite = customIcon;
			}
			if (displayLore)
			{
				displayLore.text = customDisplayLore;
			}	

			selectable = true;	
			isEmpty = false;
		}		

		// --------------------------
		// Set Display
		// --------------------------	
		public virtual void SetIcon(Sprite icon)
		{
			if (displayIcon)
			{
				displayIcon.sprite = icon;
			}
		}	

		/// <summary>
		/// Uses the amount badge when one exists and makes it visible; the name label is written
		/// only when no badge is assigned.
		/// </summary>
		public virtual void SetText(string value)
		{
			if (displayAmountRect != null)
			{
				displayAmountRect.gameObject.SetActive(true);

				displayAmount.text = value;
			}
			else if (displayText != null)
			{
				displayText.text = value;
			}
		}	

		public virtual void SetAmount(float value, bool hideIfOne = false)
		{
			if (!displayAmountRect)
			{
				return;
			}	

			// Example: SetAmount(1, true) writes "1" but hides the badge, while SetAmount(3, true)
			// shows "3". The text is written in both branches, so a later ShowAmount(true) shows
			// the current value.
			if (hideIfOne && value == 1)
			{
				displayAmount.text = value.ToString();
				displayAmountRect.gameObject.SetActive(false);
			}
			else
			{
				displayAmount.text = value.ToString();
				displayAmountRect.gameObject.SetActive(true);
			}	
		}	

		public void ShowAmount(bool show)
		{
			if (!displayAmountRect)
			{
				return;
			}	

			displayAmountRect.gameObject.SetActive(show);
		}	

		public virtual void SetImage(Sprite image)
		{
			if (displayIcon)
			{
				displayIcon.sprite = image;
			}
		}	

		public virtual void ActivateNotification()
		{
			if (notification)
			{
				notification.Show();
			}
		}	
		public virtual void DeactivateNotification()
		{
			if (notification)
			{
				notification.Hide();
			}
		}	

		// --------------------------
		// State
		// --------------------------

		public virtual void SetActiveDisplay(bool activeDisplay)
		{
			// Swaps displayIcon's material, so displayIcon must be assigned.
			if (activeDisplay)
			{
				displayIcon.material = activeMaterial;
			}
			else
			{
				displayIcon.material = deactiveMaterial;
			}	

			active = activeDisplay;
		}	

		// --------------------------
		// Selection handling
		// --------------------------	

		public virtual void SetSelected(bool isSelected)
		{
			selected = isSelected;	

			if (isSelected)
			{
				borderImage.sprite = selectedSprite;
			}
			else
			{
				if (borderImage)
				{
					borderImage.sprite = deselectedSprite;
				}	
			}	
		}

		public virtual void SetHighlighted(bool isHighlighted)
		{
			highlighted = isHighlighted;	

			if (isHighlighted)
			{
				highlightBorder.gameObject.SetActive(true);
			}
			else
			{
				highlightBorder.gameObject.SetActive(false);
			}	
		}	

		// --------------------------
		// Disabling Hiding
		// --------------------------	
		public virtual void DisableElement(bool disable = true)
		{
			// Hides or shows the whole GameObject; isEmpty becomes true either way, so a
			// re-enabled slot still reads as empty until new values are set.
			this.gameObject.SetActive(!disable);	
			selectable = !disable;	
			isEmpty = true;	
		} 	

		/// <summary>
		/// Drops the stored references but leaves labels and flags as they are, unlike ResetIcon.
		/// </summary>
		protected virtual void ClearReferences()
		{
			currentRecipe = null;
			currentEntity = null;
			currentItem = null;
		}

		#endregion
	}
}
