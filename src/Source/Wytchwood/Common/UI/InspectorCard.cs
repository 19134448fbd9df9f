using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using System.Linq;
using Wytchwood.Extensions;
namespace Wytchwood
{
	/// <summary>
	/// Floating card that follows an inspected entity, lists its weaknesses, and swaps its lore for
	/// a weakness's text while the cursor is over it.
	/// </summary>
	public class InspectorCard : TimeScaleIndependentUpdate
	{
		private Entity targetedEntity;
		private Vector3 targetedEntityPosition;
		private bool targetedEntityInWorldSpace;

		// Required Components
		private RectTransform rect;
		private RectTransform itemBarRect;

		private Canvas mainCanvas;
		private GraphicRaycaster graphicRaycaster;
		private EventSystem eventSystem;

		public TextMeshProUGUI inspectorName;
		public TextMeshProUGUI loreText;

		public TextMeshProUGUI weaknessText;
		public GameObject vulnerabilities;
		public GameObject weakness_template;
		public RectTransform inspectorCursor;
		protected bool gainedFocusThisFrame = false;
		[Space]
		public Sprite mysteryIcon;
		public Material grayscaleUI;


		public bool IsDirty { get; set; }
		protected bool hasFocus = true;


		public bool HasFocus
		{ get { return hasFocus; } }

		public RectTransform Rect
		{ get { return rect; } }

		protected override void Awake()
		{
			// All four sources feed one handler, so the card shows whatever was sent last.
			// UIContainer.Instance and the UIManager singleton must exist before this wakes.
			base.Awake();

			// Events
			UIInspector.Event_SendInspectorCardDataFromInspector.AddListener(UIInspectorEvent_SendInspectorCardData);
			UIMap.Event_SendInspectorCardDataFromMap.AddListener(UIInspectorEvent_SendInspectorCardData);
			UIContainer.Instance.StoragePanel.Event_SendInspectorCardDataFromStoragePanel.AddListener(UIInspectorEvent_SendInspectorCardData);
			UIContainer.Instance.itemBar.Event_SendInspectorCardDataFromItembar.AddListener(UIInspectorEvent_SendInspectorCardData);

			// Required Component Initialization
			rect = gameObject.GetComponent<RectTransform>();
			itemBarRect = MBEvents.MonoBehaviourSingleton<UIManager>.Instance.GameLayer.ItemBar.GetComponent<RectTransform>();

			mainCanvas = MBEvents.MonoBehaviourSingleton<UIManager>.Instance.gameObject.GetComponent<Canvas>();
			graphicRaycaster = MBEvents.MonoBehaviourSingleton<UIManager>.Instance.GetComponent<GraphicRaycaster>();
			eventSystem = MBEvents.MonoBehaviourSingleton<UIManager>.Instance.GetComponent<EventSystem>();

			// Starts at zero scale. OnEnable grows it and OnDisable resets it, so each showing
			// pops in afresh.
			rect.localScale = Vector3.zero;
		}
		private void OnEnable()
		{
			// SetUpdate(true) runs the pop-in independent of Time.timeScale, so it still plays
			// while time is stopped.
			rect.DOScale(Vector3.one, .2f).SetDelay(0.075f).SetEase(Ease.OutBack).SetUpdate(true);
		}
		private void OnDisable()
		{
			rect.localScale = Vector3.zero;
		}

		protected override void Update()
		{
			base.Update();

			if (IsDirty)
			{ 
				IsDirty = false;
			}

			if (targetedEntity != null)
			{
				SetToTargetPosition();
			}

			UpdateInfoOnCursorHover();
		}

		List<RectTransform> weaknessRects = new List<RectTransform>();

		public void SetToTargetPosition()
		{
			if (targetedEntity == null)
			{
				return;
			}

			// A world point is projected through the game camera. Otherwise the given position is
			// already in screen pixels and the projection is discarded.
			Vector2 pos = RectTransformUtility.WorldToScreenPoint(MBEvents.MonoBehaviourSingleton<WytchCamera>.Instance.CameraComponent, targetedEntityPosition);
			if (!targetedEntityInWorldSpace)
			{
				pos = targetedEntityPosition;
			}
			//Convert the position to clamp in screen space
			float inverseScale = 1 / mainCanvas.scaleFactor;
			// Converts pixels to canvas units. With scaleFactor 2, a 1920-pixel-wide screen is 960
			// units.
			pos = new Vector2(pos.x * inverseScale, pos.y * inverseScale);
			// This moves the origin to the top edge, so y runs from -height to 0, matching the
			// clamp ranges below.
			pos -= new Vector2(0, Screen.height * inverseScale);
			// Half the card's size is kept from each edge so the whole card stays on screen. With
			// 960 units of width and a 200-wide card, x stays within 100..860.
			float newX = Mathf.Clamp(pos.x, 0 + (rect.sizeDelta.x / 2), (Screen.width * inverseScale) - (rect.sizeDelta.x / 2));
			// The lower limit is raised by the item bar's height plus its anchored y, so the card
			// never covers the item bar.
			float newY = Mathf.Clamp(pos.y, (-Screen.height * inverseScale) + (rect.sizeDelta.y / 2) + (itemBarRect.sizeDelta.y + itemBarRect.anchoredPosition.y), 0 - (rect.sizeDelta.y / 2));
			pos = new Vector2(newX, newY);
			rect.anchoredPosition = pos;
		}

		private void SetLoreText(string loreText)
		{
			// "-lore-" is treated the same as no lore and hides the text.
			if (string.IsNullOrEmpty(loreText) || loreText == "-lore-")
			{ 
				this.loreText.gameObject.SetActive(false);
				return;
			}

			this.loreText.text = loreText;
			this.loreText.gameObject.SetActive(true);
		}

		private void SetWeaknessesView(List<TieredWeakness> weaknesses, GameObject target)
		{
			weaknessRects.Clear();

			//Destroy all spawned weakness images before recreating new ones
			foreach (Transform child in vulnerabilities.transform)
			{
				// Destroy takes effect at the end of the frame, so the old entries stay children
				// of vulnerabilities until then.
				GameObject.Destroy(child.gameObject);
			}

			// Quit without doing anything if the inspected object has no weaknesses
			if (weaknesses == null || weaknesses.Count == 0)
			{
				// Hides the whole container, not just the list.
				vulnerabilities.transform.parent.gameObject.SetActive(false);
				return;
			}

			// Enable the vulnerabilities_container if it isnt already
			if (vulnerabilities.transform.parent.gameObject.activeInHierarchy == false)
			{
				vulnerabilities.transform.parent.gameObject.SetActive(true);
			}

			// A lot of things can go wrong checking if new recipes were added by listening to API calls, so to simplify it, we instead make a copy of our recipe list before and after creating new instantated objects
			List<string> checkRecipeListBefore = new List<string>(Player.Instance.Character.DiscoveredRecipes);


			List<string> checkRecipeListAfter;
			foreach (TieredWeakness tieredWeakness in weaknesses)
			{
				// objCreate and transform stuff
				GameObject objCreate = GameObject.Instantiate(weakness_template);
				// SetParent keeps world position by default, so the scale is reset to one on the
				// next line.
				objCreate.transform.SetParent(vulnerabilities.transform);
				objCreate.transform.localScale = Vector3.one;
				objCreate.SetActive(true);
				RectTransform objCreateRect = objCreate.GetComponent<RectTransform>();
				// Template layout: child 0 is the hover marker toggled in UpdateInfoOnCursorHover,
				// and child 1 is the icon.
				InspectorCardWeakness inspectorCardWeakenss = objCreate.GetComponent<InspectorCardWeakness>();

				// Components
				Image itemIcon = objCreate.transform.GetChild(1).GetComponent<Image>();
				TextMeshProUGUI itemText = objCreate.GetComponentInChildren<TextMeshProUGUI>();
				if (tieredWeakness.item.Sprite != null)
				{
					itemIcon.color = Color.white;
				}
				string display = tieredWeakness.item.Entity.GetDisplayNameLocalized() + ":" + System.Environment.NewLine + tieredWeakness.item.Entity.GetLoreLocalized();

				// Checks the conditionalUntilState
				bool hidden = false;
				bool conditional = false;

				if (tieredWeakness.conditionalUntilState.Count > 0)
				{
					BehaviorFramework.UtilityTreeController controller = target.GetComponent<BehaviorFramework.UtilityTreeController>();

					// Counts the listed states the target is not in. A target without a controller
					// or current behaviour mismatches all of them.
					int i = 0;

					// Iterates through all conditional behaviors
					foreach (string _behavior in tieredWeakness.conditionalUntilState)
					{
						// Setups up the comparison strings
						string namespaceAndState = "Wytchwood.Behaviors." + _behavior;
						// CurrentBehavior.ToString() must give the full type name
						// "Wytchwood.Behaviors.X" for a match to occur.
						string compareState;

						// If the target of the inspectorcard is a BehaviorFramework object, and it currently has an active state, then compare it against every behavior in the conditionalUntilState list
						if (controller != null && controller.CurrentBehavior != null)
							compareState = controller.CurrentBehavior.ToString();
						else
							compareState = "";

						// Compares our object's current state against the Behavior list
						if (namespaceAndState != compareState)
							i++;
					}

					// If all Behavior's in the list don't match our target object's current state, then hide these entries and replace them with the generic conditionalText display
					if (i == tieredWeakness.conditionalUntilState.Count)
					{
						display = tieredWeakness.conditionalText;
						inspectorCardWeakenss.conditional = true;
						conditional = true;
					}
				}

				// Checks if the target is affected by status effects
				if (tieredWeakness.conditionalUnlessAffectedBy.Count > 0)
				{
					// Unity's Object.ToString gives "name (Type)", which is what the comparison
					// below builds.
					SpellEffect[] spellEffects = target.GetComponents<SpellEffect>();

					foreach (SpellEffects conditional_spell in tieredWeakness.conditionalUnlessAffectedBy)
					{
						foreach (SpellEffect spellEffect in spellEffects)
						{
							// Any listed effect missing from the target makes the entry
							// conditional. A target with no effects at all is handled just after.
							if (!spellEffects.Any(effect => effect.ToString() == target.name + " (Wytchwood." + conditional_spell + ")"))
							{
								display = tieredWeakness.conditionalText;
								inspectorCardWeakenss.conditional = true;
								conditional = true;								
								break;
							}
						}

						if (spellEffects.Length == 0)
						{
							display = tieredWeakness.conditionalText;
							inspectorCardWeakenss.conditional = true;
							conditional = true;
						}
					}
				}

				// Checks the hiddenUnilCompleted
				if (tieredWeakness.hiddenUntilCompleted.Count > 0)
				{
					// This check runs after the conditional ones, so hiddenText overrides
					// conditionalText when both apply.
					foreach (WytchQuestObjective wytchQuestObjective in tieredWeakness.hiddenUntilCompleted)
					{
						if (wytchQuestObjective.GameSet_Completed == false)
						{
							display = tieredWeakness.hiddenText;
							inspectorCardWeakenss.hidden = true;
							hidden = true;
							break;
						}
					}
				}

				// Finally sets the inspector info and special modifications
				{
					inspectorCardWeakenss.currentItem = tieredWeakness.item;
					itemIcon.sprite = tieredWeakness.item.Sprite;
					itemText.text = tieredWeakness.item.Entity.GetDisplayNameLocalized();

					inspectorCardWeakenss.text = display;

					// If our weakness is conditional or hidden we replace the icon, display name, and material
					if (hidden == true)
					{
						// Hidden replaces the icon and name, while conditional only greys the
						// icon. Both can apply to one entry.
						itemIcon.sprite = mysteryIcon;
						itemText.text = WytchLocalize.TranslateAndAddToTerms("Unknown", "UI", null);
					}
					if (conditional == true)
					{
						itemIcon.material = grayscaleUI;
						inspectorCardWeakenss.text = display;
					}
				}

				weaknessRects.Add(objCreateRect);
				// Fitted after the final sprite is chosen, so the mystery icon is sized too.
				itemIcon.rectTransform.FitImageWithinParent(itemIcon.sprite, itemIcon.transform.parent.GetComponent<RectTransform>());

				// Check for a recipe for the weaknesses
				// We don't add them if they don't have a sprite aka not hidden to prevent display recipes we don't discover
				if (hidden == false)
				{
					// Only revealed weaknesses discover their recipe.
					Recipe recipe = tieredWeakness.item.GetComponent<Recipe>();
					if (recipe != null)
					{						
						Player.Instance.Event_AddRecipe.Run(recipe);
					}
				}
			}

			// We create a new list and compare it with the old list of discovered recipes to find out if there are any new recipes
			checkRecipeListAfter = new List<string>(Player.Instance.Character.DiscoveredRecipes);
			// An order-sensitive comparison: any new recipe, or a reordered list, refreshes
			// crafting.
			if (checkRecipeListBefore.SequenceEqual(checkRecipeListAfter) == false)
			{
				UICrafting.Event_UpdateRecipes.Run();
			}
		}

		// Raycasts against the inspectorCursor position on the screen, if it is pointed towards an active weakness_template, then it will display the associated text for it
		private void UpdateInfoOnCursorHover()
		{
			// The hit is found by the template's instance name, so renaming the weakness template
			// prefab stops hover detection.
			GameObject hit = null;
			PointerEventData pointerEventData = new PointerEventData(eventSystem);
			pointerEventData.position = inspectorCursor.position;
			List<RaycastResult> results = new List<RaycastResult>();
			graphicRaycaster.Raycast(pointerEventData, results);
			foreach (RaycastResult result in results)
			{
				if (result.gameObject != inspectorCursor.gameObject)
					if (result.gameObject.name == "inspectorcard_weakness_template(Clone)")
					{
						hit = result.gameObject;
						break;
					}
			}
			if (hit != null)
			{
				// The panels swap only on entering, while the weakness panel is still hidden.
				if (weaknessText.transform.parent.gameObject.activeSelf == false)
				{
					InspectorCardWeakness icw = hit.transform.GetComponent<InspectorCardWeakness>();
					weaknessText.text = icw.text;
					weaknessText.transform.parent.gameObject.SetActive(true);
					loreText.transform.parent.gameObject.SetActive(false);
					hit.transform.GetChild(0).gameObject.SetActive(true);
				}
			}
			else
			{
				if (loreText.transform.parent.gameObject.activeSelf == false)
				{
					loreText.transform.parent.gameObject.SetActive(true);
					weaknessText.transform.parent.gameObject.SetActive(false);

					foreach (Transform child in vulnerabilities.transform)
					{
						// Clears every entry's hover marker.
						child.transform.GetChild(0).gameObject.SetActive(false);
					}
				}

			}
		}

		// --------------------------
		// EVENTS
		// --------------------------
		private void UIInspectorEvent_SendInspectorCardData(Entity Entity, Vector3 position, bool inWorldSpace)
		{
			// Entity must not be null; it is dereferenced below.
			targetedEntity = Entity;
			targetedEntityPosition = position;
			targetedEntityInWorldSpace = inWorldSpace;

			inspectorName.text = Entity.GetDisplayNameLocalized();
			SetLoreText(Entity.GetLoreLocalized());
			SetWeaknessesView(Entity.tieredWeaknesses, targetedEntity.gameObject);
		}
	}
}
