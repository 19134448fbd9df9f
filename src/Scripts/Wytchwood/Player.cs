/*
 * Drives the player character's targeting, movement and interaction from input events, plus its
 * lamp, visibility and input-lock toggles. Each frame Update publishes the player's position to
 * shaders and, through NewUpdateTargetEntity, picks one interactable target, either under the
 * cursor after recent mouse motion or nearest the player, and raises highlight and change events
 * when it differs. Button callbacks registered in Awake then interact at once when the target is
 * in range, or path the NavMeshAgent toward it or toward the clicked ground point. Setting
 * IsMovingToInteract freezes target selection until it is cleared. The lamp callbacks tween
 * PlayerLight intensity through one DOTween sequence that is killed before each new fade.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MBEvents;
using UnityEngine;
using UnityEngine.AI;

using DG.Tweening;
using Newtonsoft.Json;

namespace Wytchwood
{
	/// <summary>
	/// Main Behavior class for the Player Character.
	/// </summary>
	public class Player : MonoBehaviour
	{
		/// <summary>
		/// Singleton instance reference for Player
		/// </summary>
		public static Player Instance { get; private set; }

		private PlayerInput playerInput;
		private PlayerCharacter character;
		private Entity      playerEntity;
		/// <summary>
		/// The current interaction candidate; NewUpdateTargetEntity clears and recomputes it each
		/// frame unless focus is off the game or IsMovingToInteract is set, in which case the
		/// previous target is kept.
		/// </summary>
		private Entity      targetEntity;
		private Entity      lastSelectedTargetEntity;

		/// <summary>
		/// Navmesh-snapped destination of the last successful MoveToTargetPosition call, returned
		/// by GetTargetPosition.
		/// </summary>
		private Vector3 targetPosition;

		/// <summary>
		/// Add any gameobjects with required tags to this list to disable highlights.
		/// </summary>
		public bool disableHighlights;

		private Entity highlightedEntity;

		private GroundRenderer groundRenderer;
		private ItemBar        itemBar;

		public ItemBar ItemBar => itemBar;

		/// <summary>
		/// Set after Interact starts an action (always for pickups, otherwise from
		/// InteractionManager's result) so held-button callbacks stop repeating the interaction;
		/// cleared again on interact-button release.
		/// </summary>
		public bool cancelInteractInput;
		/// <summary>
		/// Turned off by MoveToPoint so that while a click-to-walk is held, NewUpdateTargetEntity
		/// leaves the target empty; PlayerEvent_OnInteractButtonUp turns it back on.
		/// </summary>
		private bool lookForTargetEntity = true;
		private bool LastSele            = true;

		/// <summary>
		/// Single tween sequence for lamp fades; lamp callbacks kill it before building a new one
		/// so a new fade does not overlap a running one.
		/// </summary>
		private DG.Tweening.Sequence lampSequence;

		private Camera playerCameraReference;

		public Light                NightLight;
		public Action               HaltUntilComplete;
		public int                  InventoryUpgradeLevel;
		public ParticleSystem       lampOnParticle;
		public ParticleSystem       lampChannelParticle;
		public LayerMask            targetLayerMask;
		public LayerMask            groundLayerMask;
		public PlayerLightController lightController;

		public Light                PlayerLight;
		public bool                 FreezeLight;
		public ParticleSystem       itemGetPFX;
		public ParticleEffectSettings castReadyParticle;
		public float                interactHoldTimer;
		[HideInInspector]
		public  Area[]               targetEntityAreas;
		/// <summary>
		/// Reused path buffer for NavMesh.CalculatePath; Awake creates it on both branches, so a
		/// duplicate instance also has one.
		/// </summary>
		private NavMeshPath          navPath;

		/// <summary>
		/// Run once per candidate in EvaluateColliderAsInteractable; a false result drops that
		/// entity from targeting.
		/// </summary>
		public MBEvents.MBEventReturn<Entity, bool> Event_CanInteract { get; } = new(true, true);

		public MBEvent Event_OnInteractButton { get; } = new();

		public MBEvent Event_OnInteractButtonDown { get; } = new();

		public MBEvent Event_OnInteractButtonUp { get; } = new();

		public MBEvent Event_OnCursorBasedInteractDown { get; } = new();

		public MBEvent Event_OnCursorBasedInteract { get; } = new();

		public MBEvent Event_OnPrimaryActionButton { get; } = new();

		public MBEvent Event_OnSecondaryActionButton { get; } = new();

		public MBEvent Event_OnInspectorUseSelectedItemButton { get; } = new();

		public delegate void InspectorInteractionCallback();

		public InspectorInteractionCallback InspectorInteraction { get; set; }

		public InspectorInteractionData InspectorInteractionData { get; set; }

		public MBEvent<InspectorInteractionData> Event_OnInspectorCastSelectedItemButton { get; } = new();

		public MBEvent Event_ToggleLamp { get; } = new();

		public MBEvent Event_ItemGetPFX { get; } = new();

		public MBEvent Event_OnEnableLamp { get; } = new();

		public MBEvent Event_OnDisableLamp { get; } = new();

		public MBEvent Event_LampRemoved { get; } = new();

		public MBEvent<Recipe> Event_AddRecipe { get; } = new();

		public MBEvent<string> Event_NewRecipeLearned { get; } = new();

		public MBEvent<Entity> Event_TargetEntityChanged { get; } = new();
		
		public MBEvent Event_SafeTogglePlayerVisibilityOff { get; } = new();

		public MBEvent Event_SafeTogglePlayerVisibilityOn { get; } = new();

		public MBEvent Event_SafeTogglePlayerVisibilityOffWithMovement { get; } = new();
		
		public MBEvent Event_SafeLockPlayer { get; } = new();
		
		public MBEvent Event_SafeUnlockPlayer { get; } = new();
		
		public bool               SkipPathfind         { get; set; }
		public bool               IsMovingToInteract   { get; set; }
		public bool               IsMovingToTargetDestination { get; set; }
		public bool               IsMovingToUseItem    { get; set; }
		public bool               TargetMoveDirHandled { get; set; }
		public Vector3            StartSwapPos         { get; set; }
		public PlayerInput        PlayerInput => playerInput;
		public Entity             PlayerEntity => playerEntity;
		public PlayerCharacter    Character => character;
		public Entity             TargetEntity => targetEntity;
		/// <summary>
		/// Radius of the fallback sphere cast, used only when the straight cursor ray hits nothing
		/// on targetLayerMask.
		/// </summary>
		public float              spherecastRadius = 1f;
		
		public bool isInvisible { get; private set; }

		/// <summary>
		/// Shared result buffer for the cursor ray and sphere casts; the NonAlloc calls fill at
		/// most 100 entries, so further hits in one cast are not seen.
		/// </summary>
		static RaycastHit[] hits = new RaycastHit[100];

		private void Awake()
		{
			// While an Instance exists, a further Player only gets a path buffer and returns, so
			// none of its callbacks are subscribed. The first instance dereferences the UIGame,
			// Engine and UIManager singletons below, so those must already exist when it wakes.
			if (Instance != null)
			{
				navPath = new NavMeshPath();
				return;
			}

			Instance = this;

			Event_OnInteractButton.AddListener(PlayerEvent_OnInteractButton);
			Event_OnInteractButtonDown.AddListener(PlayerEvent_OnInteractButtonDown);
			Event_OnInteractButtonUp.AddListener(PlayerEvent_OnInteractButtonUp);

			Event_OnCursorBasedInteractDown.AddListener(PlayerEvent_OnCursorBasedInteractDown);
			Event_OnCursorBasedInteract.AddListener(PlayerEvent_OnCursorBasedInteract);

			Event_OnPrimaryActionButton.AddListener(PlayerEvent_OnPrimaryActionButton);
			Event_OnSecondaryActionButton.AddListener(PlayerEvent_OnSecondaryActionButton);
			Event_OnInspectorUseSelectedItemButton.AddListener(PlayerEvent_OnInspectorUseSelectedItemButton);
			Event_OnInspectorCastSelectedItemButton.AddListener(PlayerEvent_OnInspectorCastSelectedItemButton);
			Event_ToggleLamp.AddListener(PlayerEvent_ToggleLamp);
			Event_ItemGetPFX.AddListener(PlayerEvent_PlayItemGetPFX);
			Event_OnEnableLamp.AddListener(PlayerEvent_OnEnableLamp);
			Event_OnDisableLamp.AddListener(PlayerEvent_OnDisableLamp);
			Event_LampRemoved.AddListener(PlayerEvent_LampRemoved);
			Event_SafeTogglePlayerVisibilityOff.AddListener(PlayerEvent_SafeTogglePlayerVisibilityOff);
			Event_SafeTogglePlayerVisibilityOffWithMovement.AddListener(PlayerEvent_SafeTogglePlayerVisibilityOffWithMovement);
			Event_SafeTogglePlayerVisibilityOn.AddListener(PlayerEvent_SafeTogglePlayerVisibilityOn);
			Event_SafeLockPlayer.AddListener(PlayerEvent_SafeLockPlayer);
			Event_SafeUnlockPlayer.AddListener(PlayerEvent_SafeUnlockPlayer);

			UIGame.Instance.Event_SceneReady.AddListener(Event_SceneStart);
			
			Engine.Instance.Event_GameUnpaused.AddListener(WorldEvent_GameUnpaused);

			UIManager.Instance.Event_OnEnterGame.AddListener(UIManagerEvent_OnEnterGame);

			itemBar = UIManager.Instance.GameLayer.ItemBar;

			// Components come from this object and its children; PlayerLight takes the first Light
			// found, and both it and lightController overwrite any inspector assignment.
			playerInput     = GetComponent<PlayerInput>();
			character       = GetComponent<PlayerCharacter>();
			playerEntity    = GetComponent<Entity>();
			lightController = GetComponentInChildren<PlayerLightController>();
			PlayerLight     = GetComponentInChildren<Light>();
			
			navPath = new NavMeshPath();
		}

		void Start()
		{
			PlayerInput.Event_InputModeChanged.AddListener(InputTypeChanged);
		}

		private void Event_SceneStart()
		{
			// Runs when the scene reports ready; the cast-ready effect is created once and kept
			// while castReadyParticle stays assigned.
			if (!castReadyParticle)
			{
				InitializeCastParticle();
			}
		}

		void Update()
		{
			// Published before the fade check, so shaders keep tracking the player even during
			// scene fade-in.
			Shader.SetGlobalVector("_PlayerPos", transform.position);
			Shader.SetGlobalVector("_PlayerScreenPos",
			                       WytchCamera.Instance.CameraComponent.WorldToScreenPoint(this.transform.position));

			// During scene fade-in, targeting and mouse tracking are skipped, so the target and
			// lastMouseMove stay as they were.
			if (Engine.Instance.FadingInScene)
			{
				return;
			}

			NewUpdateTargetEntity();

			TargetMoveDirHandled = false;
			
			// lastMouseMove holds the last real time the cursor moved; NewUpdateTargetEntity
			// treats movement within the last second as cursor mode.
			if (Input.mousePosition != lastMousePos)
			{
				lastMouseMove = Time.realtimeSinceStartup;
			}
			lastMousePos = Input.mousePosition;
		}

		void InputTypeChanged(InputMode controllerType)
		{
			// Any input-mode switch stops the agent's path, clears the interact and use-item flags
			// and drops the target, announcing the change only if there was a target.
			character.NavMeshAgent.ResetPath();
			IsMovingToInteract = false;
			IsMovingToUseItem  = false;

			if (targetEntity != null)
			{
				targetEntity = null;
				Event_TargetEntityChanged.Run(targetEntity);
			}
		}

		/// <summary>
		/// Newly restructured method for checking for interactable targets
		/// </summary>
		private void NewUpdateTargetEntity()
		{
			// Outside game focus the target is left untouched, so menus and dialogs do not clear
			// the highlight.
			if (UIManager.Instance.Focus != Focus.GAME)
			{
				return;
			}

			// While walking to interact, the chosen target is locked, so passing closer objects
			// cannot steal it.
			if (IsMovingToInteract)
			{
				return;
			}

			Entity prevTargetEntity = targetEntity;
			// Cleared before the lookForTargetEntity check, so while that flag is off the target
			// is null.
			targetEntity = null;

			if (!lookForTargetEntity)
			{
				return;
			}

			// Cursor mode applies on touch or mouse input if the cursor moved in the last second,
			// or if the last pass was cursor mode and still had a target. Example: mouse idle for
			// 3 s over a target keeps cursor mode; once that target is lost, selection falls to
			// proximity until the mouse moves again.
			if (PlayerInput.CurrentInputMode.IsTouchOrMouse() &&
			    (lastMouseMove > Time.realtimeSinceStartup - 1f || (wasMouseSelecting && prevTargetEntity != null)))
			{
				SetTargetEntityFromCursor();
				wasMouseSelecting = true;
			}
			else
			{
				SetTargetEntityFromProximity();
				wasMouseSelecting = false;
			}

			// Highlight and change events fire only on a change, with null sent to the highlight
			// when the target is lost.
			if (targetEntity != prevTargetEntity)
			{
				if (targetEntity == null)
				{
					MonoBehaviourSingleton<RenderEvents>.Instance.SendHighlightedObject.Run(null);
				}
				else
				{
					MonoBehaviourSingleton<RenderEvents>.Instance.SendHighlightedObject.Run(targetEntity.gameObject);
				}

				Event_TargetEntityChanged.Run(targetEntity);
			}
		}
		

		private void SetTargetEntityFromCursor()
		{
			// Over UI the target stays null, since the caller has already cleared it.
			if (CursorManager.Instance.IsMouseOverUI())
			{
				return;
			}

			targetEntity = null;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			// The thin ray is tried first; only if it hits nothing is the wider sphere cast used,
			// so precise pointing wins over the fuzzy fallback.
			int numOfHits = Physics.RaycastNonAlloc(ray, hits, Camera.main.farClipPlane, targetLayerMask);
			if (numOfHits == 0)
			{
				numOfHits = Physics.SphereCastNonAlloc(ray, spherecastRadius, hits, Camera.main.farClipPlane, targetLayerMask);
			}

			filteredHits.Clear();
			for (int i = 0; i < numOfHits; i++)
			{
				if (EvaluateColliderAsInteractable(hits[i].collider, out _))
				{
					filteredHits.Add(hits[i].collider);
				}
			}

			// Candidates are ranked by distance from where the cursor ray meets the ground plane,
			// not from the camera.
			targetEntity = GetClosestToRay(ray, filteredHits);
		}
		
		

		private void SetTargetEntityFromProximity()
		{
			// Candidates are colliders within AwarenessDistance of the player, written into the
			// shared 100-entry buffer.
			int numOfHits = Physics.OverlapSphereNonAlloc(this.transform.position, 
				character.CharacterProperties.AwarenessDistance,
															  cachedColliderHits, targetLayerMask);
			
			filteredHits.Clear();
			for (int i = 0; i < numOfHits; i++)
			{
				if (EvaluateColliderAsInteractable(cachedColliderHits[i], out _))
				{
					filteredHits.Add(cachedColliderHits[i]);
				}
			}

			// Ranked by distance from the player's own position.
			targetEntity = GetClosestColliderToPosition(transform.position, filteredHits);

		}

		public Entity GetClosestToRay(Ray ray, List<Collider> filteredColliders)
		{
			// Ground is the horizontal plane through the world origin (y = 0); a ray that never
			// meets it yields null.
			var plane = new Plane(Vector3.up, Vector3.zero);

			if (plane.Raycast(ray, out float distance))
			{
				Vector3 point = ray.GetPoint(distance);
				
				return GetClosestColliderToPosition(point, filteredColliders);
			}

			return null;
		}

		/// <summary>
		/// Picks the entity whose collider surface is nearest pos, with AwarenessBuffer as a tie
		/// band where InteractPriority decides. Example with buffer 0.5: A at 3.0 is taken first; B
		/// at 2.7 is not below 2.5 but lies inside 2.5 to 3.5, so B wins only with higher priority,
		/// or equal priority since 2.7 &lt;= 3.0; C at 2.0 is below 2.5 and wins outright. A
		/// distance exactly at 2.5 matches neither branch and is skipped.
		/// </summary>
		public Entity GetClosestColliderToPosition(Vector3 pos, List<Collider> filteredColliders)
		{
			Entity newFoundEntity      = null;
			float  shortestFoundlength = float.MaxValue;
			// Now compile all colliders with interactables and determine which is closest
			foreach (var col in filteredColliders)
			{
				// Colliders with no Entity on or above them, or whose Entity lacks Interactable,
				// are ignored.
				Entity e = col.gameObject.GetComponentInParent<Entity>();
				if (!e)
				{
					continue;
				}

				var interactable = e.GetComponent<Interactable>();
				if (!interactable)
				{
					continue;
				}

				// Distance is measured to the collider's closest point, so large objects count
				// from their edge rather than their center.
				var closestPointOnColldier = col.ClosestPoint(pos);
				var distToPlayer = Vector3.Distance(pos, closestPointOnColldier);

				if (distToPlayer < shortestFoundlength - character.CharacterProperties.AwarenessBuffer)
				{
					shortestFoundlength = distToPlayer;
					newFoundEntity      = e;
				}
				else if (distToPlayer > shortestFoundlength - character.CharacterProperties.AwarenessBuffer &&
				         distToPlayer < shortestFoundlength + character.CharacterProperties.AwarenessBuffer)
				{
					// newFoundEntity is non-null here: this branch needs a finite shortest
					// distance, which only the first branch sets.
					var oldEntityInteractable = newFoundEntity.GetComponent<Interactable>();

					// if new entity has higher interact priority, set it as new found entity
					if (interactable.InteractPriority > oldEntityInteractable.InteractPriority)
					{
						shortestFoundlength = distToPlayer;
						newFoundEntity      = e;
					}
					else if (interactable.InteractPriority == oldEntityInteractable.InteractPriority)
					{
						//same object, just use closest collider
						float comparionDistToPlayer = Vector3.Distance(pos, closestPointOnColldier);
						// Equal priority keeps the newer candidate when it is no farther, compared
						// against the shortest distance before updating.
						if (distToPlayer <= shortestFoundlength)
						{
							shortestFoundlength = comparionDistToPlayer;
							newFoundEntity      = e;
						}
					}
				}
			}

			return newFoundEntity;
		}

		/// <summary>
		/// Rejects in order: colliders carrying Area, colliders with no Entity on or above them,
		/// the player's own Entity, entities without Interactable on the Entity object, blocked
		/// entities, then Event_CanInteract and InteractionManager vetoes. ent is set only on
		/// success and is null otherwise.
		/// </summary>
		private bool EvaluateColliderAsInteractable(Collider col, out Entity ent)
		{
			col.TryGetComponent(out Entity entity);
			ent = null;

			if (col.TryGetComponent<Area>(out _))
			{
				return false;
			}

			if (entity == null)
			{
				entity = col.GetComponentInParent<Entity>();
			}

			if (entity == null)
			{
				return false;
			}

			if (entity == playerEntity)
			{
				return false;
			}

			entity.TryGetComponent(out Interactable interactable);
			if (interactable == null)
			{
				return false;
			}

			if (entity.BlockInteraction)
			{
				return false;
			}

			if (!Event_CanInteract.Run(entity))
			{
				return false;
			}

			if (!InteractionManager.Instance.CanInteract(gameObject, entity.gameObject))
			{
				return false;
			}

			ent = entity;

			return true;
		}

		/// <summary>
		/// Interaction method for actually casting a spell, as opposed to the regular interaction method for 
		/// objects that don't cast with a presentation targeting method (the big middle of the screen)
		/// </summary>
		private void InteractWithTargetedObject()
		{
			GameObject target = InspectorInteractionData.target;
			// Throw-type inspector interactions use the longer throw reach; everything else uses
			// MaxInteractDistance, measured center to center without navmesh snapping.
			float interactDistance = InspectorInteractionData.type == InspectorInteractionType.THROW
				? character.CharacterProperties.MaxInteractThrowDistance
				: character.CharacterProperties.MaxInteractDistance;
			if (Vector3.Distance(transform.position, target.transform.position) < interactDistance)
			{
				var itemSlot = InventoryManager.Instance.GetFirstSlotByName(Character.Inventory, itemBar.SelectedInventorySlot.ItemName);
				var itemName = itemBar.SelectedInventorySlot.ItemName;
				// The item template is looked up in Engine.Items by the selected slot's name; a
				// spell's CastStyle picks throw, targeted cast or place, and a non-spell Throwable
				// is thrown.
				var item     = Engine.Items[itemName];
				var spell    = item.GetComponent<Spell>();
				var throwAsset = item.GetComponent<Throwable>();
				if (spell != null)
				{
					switch (spell.CastStyle)
					{
						case CastStyle.THROW:
							character.StartThrow(InspectorInteractionData.target);
							break;
						case CastStyle.CAST:
							character.StartCastWithTarget(spell.Tag, InspectorInteractionData.target);
							break;
						case CastStyle.PLACE:
							character.StartPlace();
							break;
					}
				}
				else if (throwAsset != null)
				{
					character.StartThrow(InspectorInteractionData.target);
				}
				
				// Cleared only after acting in range; when out of range the delegate stays set so
				// it can be invoked again after walking.
				InspectorInteraction = null;
			}
			else
			{
				MoveToTarget(target);
			}
		}

		private void MoveToTarget(GameObject target)
		{
			// Unlike the bool overload, this goes to the raw target position without the offset or
			// navmesh sampling, then locks the target via IsMovingToInteract.
			character.NavMeshAgent.SetDestination(target.transform.position);
			IsMovingToInteract = true;
		}

		private void DisableLamp()
		{
		}

		private void InitializeCastParticle()
		{
			// CanUseSelectedItem is handed over as a delegate rather than evaluated here.
			castReadyParticle = MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateReoccurringEffect(gameObject,
				"castready",CanUseSelectedItem);
		}

		private void DropItem(InventorySlot inventorySlot)
		{
			// Drops one unit at the player's position, then removes one from the slot.
			InventoryItem invItemToDrop = inventorySlot.Item;
			LootManager.Instance.Drop(transform.position, invItemToDrop.gameObject, 1);
			InventoryManager.Instance.RemoveQuantityFromSlot(inventorySlot, 1);
		}

		#region Event Callbacks

		void PlayerEvent_OnInteractButtonDown()
		{
			// Guards against transitions and fade-in; the press then refreshes and uses the
			// target, without walking to a ground point since cursorBased is false.
			if (UIGame.Instance.BlockInteractionDuringTransition)
			{
				return;
			}

			if (Engine.Instance.FadingInScene)
			{
				return;
			}
			
			InteractWithTargetEntity(false);
		}
		
		void PlayerEvent_OnCursorBasedInteractDown()
		{
			if (UIGame.Instance.BlockInteractionDuringTransition)
			{
				return;
			}
			
			if (Engine.Instance.FadingInScene)
			{
				return;
			}

			if (CursorManager.Instance.IsMouseOverUI())
			{
				return;
			}
			// Stamping lastMouseMove makes the targeting refresh inside InteractWithTargetEntity
			// use cursor mode even if the mouse had been still.
			lastMouseMove = Time.realtimeSinceStartup;
			InteractWithTargetEntity(true);
		}
		
		void PlayerEvent_OnCursorBasedInteract()
		{
			if (UIGame.Instance.BlockInteractionDuringTransition)
			{
				return;
			}
			
			if (Engine.Instance.FadingInScene)
			{
				return;
			}

			if (CursorManager.Instance.IsMouseOverUI())
			{
				return;
			}
			
			// After an interaction starts, cancelInteractInput stops the held click from repeating
			// it until release.
			if (cancelInteractInput)
			{
				return;
			}

			// Unlike the down handler, this does not refresh the target first; it uses the one
			// Update chose.
			ContinuousInteract();
		}

		void PlayerEvent_OnInteractButton()
		{
			if (Engine.Instance.FadingInScene)
			{
				return;
			}
			if (cancelInteractInput)
			{
				return;
			}

			// The held-button repeat interacts only with a target present and no walk to a target
			// in progress.
			if (targetEntity == null)
			{
				return;
			}

			if (IsMovingToInteract)
			{
				return;
			}

			if (UIGame.Instance.BlockInteractionDuringTransition)
			{
				return;
			}

			InteractWithTargetEntity(false);
		}
		
		void PlayerEvent_OnInteractButtonUp()
		{
			// Release re-arms both interaction and targeting; UIManagerEvent_OnEnterGame calls
			// this as well.
			cancelInteractInput = false;
			lookForTargetEntity = true;
		}

		public bool IsInInteractionRange(Entity ent)
		{
			
			// The entity's position is snapped to the navmesh within 8 units first, so entities
			// farther than that from any navmesh are never in range. Example: agent radius 0.5,
			// MaxInteractDistance 1.5, snapped distance 1.9 gives 1.9 - 0.5 = 1.4 < 1.5, in range.
			if (CanCalculateTargetPosition(ent.transform.position, out Vector3 modifiedPos))
			{	
				float dist = Vector3.Distance(transform.position, modifiedPos);
				ent.TryGetComponent(out Interactable interactable);
				// A nonzero CustomInteractDistance replaces the default check and ignores the
				// agent radius.
				if (interactable != null && interactable.CustomInteractDistance != 0)
				{
					return dist < interactable.CustomInteractDistance;
				}
				else
				{
					return dist - character.NavMeshAgent.radius < character.CharacterProperties.MaxInteractDistance;
				}
			}
			
			return false;
		}

		private void InteractWithTargetEntity(bool cursorBased)
		{
			// Flags are cleared before the refresh so the IsMovingToInteract lock does not keep a
			// stale target.
			IsMovingToInteract = false;
			IsMovingToTargetDestination = false;
			IsMovingToUseItem  = false;

			NewUpdateTargetEntity();
			
			if (targetEntity && lookForTargetEntity)
			{
				if (IsInInteractionRange(TargetEntity))
				{
					// The agent is stopped before Interact so it does not keep walking during the
					// interaction.
					character.NavMeshAgent.isStopped = true;
					IsMovingToInteract = false;
					IsMovingToTargetDestination = false;
					IsMovingToUseItem  = false;
					Interact();
					lastSelectedTargetEntity = targetEntity;
				}
				else
				{
					MoveToTarget(cursorBased);
				}
			}
			//Second part of this conditional is very important. It makes sure that players aren't clicking anything other than targetable objects
			//Like dialog, menus, etc.
			else if (!targetEntity && cursorBased)
			{
				// Only cursor-based presses with no target walk to the ground point; a button
				// press with no target does nothing.
				MoveToPoint();
			}
		}

		/// <summary>
		/// Left click input method that contains the logic to both initiate and then continue interactions
		/// </summary>
		private void ContinuousInteract()
		{
			//If there is something to interact with, set destination to that object's position
			if (targetEntity)
			{
				// Runs each frame the click is held; while walking, the locked target makes this
				// re-path to it every frame until it comes in range, then interacts.
				if (IsInInteractionRange(targetEntity))
				{
					character.NavMeshAgent.isStopped = true;
					IsMovingToInteract        = false;
					IsMovingToTargetDestination         = false;
					IsMovingToUseItem         = false;
					Interact();
					lastSelectedTargetEntity = targetEntity;
				}
				//Otherwise, move to it
				else
				{
					MoveToTarget(false);
				}
			}
			else
			{
				// With no target, each held frame re-paths to the cursor point.
				MoveToPoint();
			}
		}

		private void MoveToTarget(bool cursorBased)
		{
			// Destination is the target's x and z on the ground (y = 0), shifted 0.25 toward -z,
			// then snapped by MoveToTargetPosition.
			var targetDest = new Vector3(targetEntity.transform.position.x, 0, targetEntity.transform.position.z - 0.25f);
			MoveToTargetPosition(targetDest, cursorBased);
			// Set after the path request; this locks targetEntity in NewUpdateTargetEntity.
			IsMovingToInteract = true;
			IsMovingToTargetDestination = true;
			lastSelectedTargetEntity = targetEntity;
		}

		private void MoveToPoint()
		{
			Ray ray = Camera.main.ScreenPointToRay(CursorManager.GetCursorPosition());
			Plane plane = new Plane(Vector3.up, Vector3.zero);
			float distance = 0;
			// The hit test's result is not checked; the point uses whatever distance it reports.
			plane.Raycast(ray, out distance);
			Vector3 point = ray.GetPoint(distance);

			IsMovingToTargetDestination = true;
			// lookForTargetEntity doubles as the ping switch: the ping plays on the first move of
			// a press, then the flag is cleared so later frames of the hold neither ping nor pick
			// targets until release.
			MoveToTargetPosition(point, lookForTargetEntity);
			lookForTargetEntity = false;
		}

		private void MoveToTargetPosition(Vector3 targetPos, bool playPingEffect = false)
		{
			//Sample the position of the target to see if you're close enough to it
			if (CanCalculateTargetPosition(targetPos, out var pos))
			{
				targetPosition = pos;
				// The path is computed from the character's transform into the shared navPath and
				// handed to the agent with SetPath.
				NavMesh.CalculatePath(character.transform.position, targetPosition, NavMesh.AllAreas, navPath);
				character.NavMeshAgent.SetPath(navPath);
				//If the player selects a place to move to cursor, spawn effect
				if (playPingEffect)
				{
					// The ping appears at the agent's destination, lifted 0.05 units.
					MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffectInWorld("moveping",
						character.NavMeshAgent.destination + Vector3.up * 0.05f);
				}
				character.NavMeshAgent.isStopped = false;
			}
			else
			{
				// On failure the agent stops and all moving flags clear, which also releases the
				// target lock.
				Debug.Log("Selected area is too far away from Navmesh");
				character.NavMeshAgent.isStopped = true;
				IsMovingToInteract               = false;
				IsMovingToTargetDestination      = false;
				IsMovingToUseItem                = false;
			}
		}

		public bool CanCalculateTargetPosition(Vector3 targetPos, out Vector3 pos)
		{
			pos = Vector3.zero;
			NavMeshHit hit;
			// Searches up to 8 units; on failure pos is left at Vector3.zero and the method
			// returns false.
			if (NavMesh.SamplePosition(targetPos, out hit, 8f, NavMesh.AllAreas))
			{
				pos = hit.position;
				return true;
			}
			else
			{
				return false;
			}
		}

		public Vector3 GetTargetPosition()
		{
			return targetPosition;
		}

		public void Interact()
		{
			if (!targetEntity)
			{
				return;
			}

			if (!targetEntity.TryGetComponent(out Interactable interactable))
			{
				return;
			}

			// Movement is reset first, then dispatch is on the Interactable's concrete type; the
			// pattern variable character shadows the field, hence this.character.
			character.ResetMovement(true);
			switch (interactable)
			{
				case InventoryItem item:
					character.StartPickup(item.gameObject);
					// Pickups always set cancelInteractInput, so a held button cannot start a
					// second pickup.
					cancelInteractInput = true;
					break;
				case Character character:
					cancelInteractInput = InteractionManager.Instance.Interact(this.character.gameObject, character.gameObject);
					break;
				case TransitionExit exit:
					cancelInteractInput = InteractionManager.Instance.Interact(this.character.gameObject, exit.gameObject);
					break;
				default:
					cancelInteractInput = InteractionManager.Instance.Interact(this.character.gameObject, targetEntity.gameObject);
					break;
			}
		}

		public void PlayerEvent_OnPrimaryActionButton()
		{
			// The primary action is ignored while the character is stalled.
			if (Character.StallMovementUntil > Time.time)
			{
				return;
			}

			if (Wytchwood.PlayerInput.CurrentInputMode.IsTouchOrMouse())
			{
				IsMovingToInteract = false;
				IsMovingToTargetDestination = false;
				IsMovingToUseItem  = false;
				
				//The main difference in this block -- target entity is referred to here again, even if it has already been referred to in the Update method
				//This allows players to click on things they could otherwise only use an item on while already next to them
				NewUpdateTargetEntity();
				
				// Walking to an out-of-range target to use an item needs a target, targeting
				// enabled and a non-empty selected slot; otherwise the item is used where the
				// player stands.
				if (targetEntity && lookForTargetEntity && itemBar.SelectedInventorySlot != null && !itemBar.SelectedInventorySlot.IsEmpty)
				{
					if (IsInInteractionRange(targetEntity))
					{
					
						//Prevents the player from moving after interaction
						character.NavMeshAgent.isStopped = true;
						IsMovingToInteract = false;
						IsMovingToTargetDestination = false;
						IsMovingToUseItem = false;
						UseSelectedItem();
						lastSelectedTargetEntity = targetEntity;
					}
					else
					{
						// Areas under the target are stored for the walk, and IsMovingToUseItem is
						// set before MoveToTarget.
						targetEntityAreas = targetEntity.GetComponentsInChildren<Area>();
						IsMovingToUseItem = true;
						MoveToTarget(true);
					}
				}
				else
				{
					UseSelectedItem();
				}
			}
			else
			{
				// Controller input uses the item directly, without refreshing the target.
				UseSelectedItem();
			}
		}

		public void UseSelectedItem()
		{
			if (!CanUseSelectedItem())
			{
				return;
			}

			var useable = GetSelectedUseable();
			useable.Use();
		}

		private bool CanUseSelectedItem()
		{
			// Fails with no slot or an empty slot, an item template without Useable, or a
			// restricted Useable whose CheckCondition is false.
			if (itemBar.SelectedInventorySlot == null || itemBar.SelectedInventorySlot.IsEmpty)
			{
				return false;
			}

			var useableComponent = GetSelectedUseable();

			if (useableComponent == null || (useableComponent.RestrictedUse && !useableComponent.CheckCondition()))
			{
				return false;
			}

			return true;
		}

		private Useable GetSelectedUseable()
		{
			string nameOfSelectedItem = itemBar.SelectedInventorySlot.ItemName;
			// The Useable is taken from the Engine.Items entry keyed by the slot's item name.
			var item = Engine.Items[nameOfSelectedItem];
			var useableComponent = item.GetComponent<Useable>();
			return useableComponent;
		}

		void PlayerEvent_OnSecondaryActionButton()
		{
			if (itemBar.SelectedInventorySlot == null || itemBar.SelectedInventorySlot.IsEmpty)
			{
				return;
			}

			string nameOfSelectedItem = itemBar.SelectedInventorySlot.ItemName;
			var    item               = Engine.Items[nameOfSelectedItem];

			if (nameOfSelectedItem == Engine.Instance.SpecialItems.FireflyLantern.name && FreezeLight)
			{
				return;
			}

			if (Instance.Character.StallMovementUntil > Time.time)
			{
				return;
			}
		}
		
		void PlayerEvent_OnInspectorUseSelectedItemButton()
		{
			// Returns focus to the game, which lets NewUpdateTargetEntity run again.
			UIManager.Instance.SetFocus(Focus.GAME);
		}

		void PlayerEvent_OnInspectorCastSelectedItemButton(InspectorInteractionData interactionData)
		{
			// Stored for InteractWithTargetedObject, which clears the delegate once it acts in
			// range.
			this.InspectorInteractionData = interactionData;
			InspectorInteraction = InteractWithTargetedObject;
			UIManager.Instance.SetFocus(Focus.GAME);
		}

		void PlayerEvent_PlayItemGetPFX()
		{
			itemGetPFX.Play();
			WytchAudio.PostEvent("Play_particle_effects_item_get", gameObject);
		}

		void PlayerEvent_ToggleLamp()
		{
			// The lantern may be in the main, quest or hidden inventory; without one, or with
			// FreezeLight set, the toggle does nothing.
			bool hasLanternItem = InventoryManager.Instance.GetItemCountByName(Character.Inventory,
					Engine.Instance.SpecialItems.FireflyLantern.name) >= 1
				|| InventoryManager.Instance.GetItemCountByName(Character.QuestItemInventory,
					Engine.Instance.SpecialItems.FireflyLantern.name) >= 1
				|| InventoryManager.Instance.GetItemCountByName(Character.HiddenPlayerInventory,
					Engine.Instance.SpecialItems.FireflyLantern.name) >= 1;
			if(!hasLanternItem)
			{
				return;
			}

			if (FreezeLight)
			{
				return;
			}

			if (lampSequence != null && lampSequence.IsPlaying())
			{
				lampSequence.Kill();
			}

			// Intensity above the passive level counts as lit. Example: passive 0.3, full 2: at 2
			// the light snaps to 2 and fades to 0 over 0.75 s; at 0 or 0.3 it snaps to 0.3 and
			// fades up to 2. An interrupted fade is judged by its current intensity.
			if (PlayerLight.intensity > MBEvents.MonoBehaviourSingleton<Engine>.Instance.PlayerSettings
				    .PlayerLightPassiveIntensity)
			{
				PlayerLight.intensity = MBEvents.MonoBehaviourSingleton<Engine>.Instance.PlayerSettings.PlayerLightIntensity;
				lampSequence = DOTween.Sequence();
				lampSequence.Append(PlayerLight.DOIntensity(0.0f, 0.75f)
					                    .OnComplete(DisableLamp));
				lampSequence.Play();
				lampChannelParticle.Stop();
			}
			else
			{
				PlayerLight.intensity = MBEvents.MonoBehaviourSingleton<Engine>.Instance.PlayerSettings
					                        .PlayerLightPassiveIntensity;
				lampSequence = DOTween.Sequence();
				lampSequence.Append(PlayerLight.DOIntensity(MBEvents.MonoBehaviourSingleton<Engine>.Instance.PlayerSettings
					                                            .PlayerLightIntensity,
				                                           0.75f));
				lampSequence.Play();
				if (lampOnParticle != null)
				{
					// Child particle systems of the lamp-on effect are set not to loop, then an
					// effect named after that object is spawned on the light through
					// ParticleEffectManager.
					var lampOnParticles = lampOnParticle.transform.GetComponentsInChildren<ParticleSystem>();
					lampChannelParticle.Play();
					foreach (var p in lampOnParticles)
					{
						ParticleSystem.MainModule main = p.main;
						main.loop = false;
					}
					
					MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(PlayerLight.gameObject,
						lampOnParticle.gameObject.name);
				}
			}
		}

		void PlayerEvent_OnEnableLamp()
		{
			if (FreezeLight)
			{
				return;
			}

			// Kills any previous sequence whatever its state, then fades to full over 0.75 s;
			// FreezeLight blocks this.
			if (lampSequence != null)
			{
				lampSequence.Kill();
			}

			lampSequence = DOTween.Sequence();
			lampSequence.Append(PlayerLight.DOIntensity(
				                    MonoBehaviourSingleton<Engine>.Instance.PlayerSettings.PlayerLightIntensity,
				                    0.75f));
			lampSequence.Play();
		}

		void PlayerEvent_OnDisableLamp()
		{
			if (FreezeLight)
			{
				return;
			}

			if (lampSequence != null)
			{
				lampSequence.Kill();
			}

			lampSequence = DOTween.Sequence();
			// Fades down to the passive level, not to zero.
			lampSequence.Append(PlayerLight.DOIntensity(
				                    MonoBehaviourSingleton<Engine>.Instance.PlayerSettings
					                    .PlayerLightPassiveIntensity,
				                    0.75f)
			                    .OnComplete(DisableLamp));
			lampSequence.Play();
		}
		
		void PlayerEvent_SafeLockPlayer()
		{
			// Lock and unlock only relay to Engine's input-block events.
			MBEvents.MonoBehaviourSingleton<Engine>.Instance.Event_BlockInput.Run();
		}

		void PlayerEvent_SafeUnlockPlayer()
		{
			MBEvents.MonoBehaviourSingleton<Engine>.Instance.Event_UnblockInput.Run();
		}
		
		void PlayerEvent_SafeTogglePlayerVisibilityOff()
		{
			isInvisible = true;
			// Only MeshRenderer components are hidden; GetComponentsInChildren skips inactive
			// children by default, and SkinnedMeshRenderers are a separate type, so neither is
			// affected.
			var renderers = GetComponentsInChildren<MeshRenderer>();
			foreach (var mr in renderers)
			{
				mr.enabled = false;
			}
			//The player can no longer be moved via navmesh while invisible
			PlayerCharacter.Instance.noMovement = true;
			MBEvents.MonoBehaviourSingleton<WytchCamera>.Instance.DisableAlphaCutout(true);
		}
		
		void PlayerEvent_SafeTogglePlayerVisibilityOffWithMovement()
		{
			// Same as the full hide, then movement is re-enabled; the order matters because the
			// hide sets noMovement true.
			PlayerEvent_SafeTogglePlayerVisibilityOff();
			PlayerCharacter.Instance.noMovement = false;
		}

		void PlayerEvent_SafeTogglePlayerVisibilityOn()
		{
			isInvisible = false;
			// Re-enables every active child MeshRenderer, including any that were already off
			// before hiding.
			var renderers = GetComponentsInChildren<MeshRenderer>();
			foreach (var mr in renderers)
			{
				mr.enabled = true;
			}
			PlayerCharacter.Instance.noMovement = false;
			MBEvents.MonoBehaviourSingleton<WytchCamera>.Instance.DisableAlphaCutout(false);
		}

		void PlayerEvent_LampRemoved()
		{
			lightController.ResetLight();
		}

		void WorldEvent_GameUnpaused()
		{
		}
		#endregion

		private Vector3    lastMousePos;
		/// <summary>
		/// Overlap buffer for proximity targeting; static, so all Player instances share it, as
		/// with hits and filteredHits.
		/// </summary>
		static Collider[]  cachedColliderHits = new Collider[100];

		private static List<Collider> filteredHits = new List<Collider>();

		/// <summary>
		/// Compared against Time.realtimeSinceStartup; stays 0 until the first frame the cursor
		/// differs from its stored position.
		/// </summary>
		private double lastMouseMove    = 0;
		/// <summary>
		/// True when the last targeting pass used the cursor; lets an idle mouse keep its target.
		/// </summary>
		private bool   wasMouseSelecting = false;

		void UIManagerEvent_OnEnterGame()
		{
			// On entering the game the kept target is highlighted again, then input is reset as on
			// a button release.
			if (targetEntity != null)
			{
				MonoBehaviourSingleton<RenderEvents>.Instance.SendHighlightedObject.Run(targetEntity.gameObject);
			}

			PlayerEvent_OnInteractButtonUp();
		}
	}
}
