/*
 * Runs an inspection mode that, while this layer has UI focus, moves an on-screen cursor with the
 * mouse or the sticks, pans the camera when the cursor nears a screen edge, and picks what lies
 * under the cursor. Picking tries item-bar slots first and then world raycast hits. A newly picked
 * entity opens the inspector card, locks the cursor on, runs its inspection side effects and plays
 * a sound. GainFocus sets up what Update needs, such as the InspectorCamera and the paused game,
 * and LoseFocus undoes it. Awake wires the static input events to the handlers at the end, but
 * only for the first instance.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Wytchwood {
    public class UIInspector : UILayer {
        public float CursorSpeed = 500;
        public RectTransform Cursor;
        public InspectorCard InspectorCard;
        /// <summary>
        /// Passed with the card data: true when the card position is a world-space collider center,
        /// false when it is an item-bar slot's UI position.
        /// </summary>
        public bool entityInWorldSpace = false;

        /// <summary>
        /// Distance in screen units between the open card's rect and its cursor beyond which the
        /// card closes itself.
        /// </summary>
        public float cardDismissDistance;
        /// <summary>
        /// Carries the inspected entity, the card position and the world-space flag; the card's
        /// content is filled by whatever listens to this event.
        /// </summary>
        public static MBEvents.MBEvent<Entity, Vector3, bool> Event_SendInspectorCardDataFromInspector { get; } = new MBEvents.MBEvent<Entity, Vector3, bool>();
        public static MBEvents.MBEvent Event_PrimaryAction { get; } = new MBEvents.MBEvent();
        public static MBEvents.MBEvent Event_SecondaryAction { get; } = new MBEvents.MBEvent();
        public static MBEvents.MBEvent Event_ExitInspector { get; } = new MBEvents.MBEvent();

        public static MBEvents.MBEvent<Entity> EntityInspected { get; } = new MBEvents.MBEvent<Entity>();
        /// <summary>
        /// Each listener can veto an entity; GetSelectableObjects uses it as a filter for the
        /// highlight set.
        /// </summary>
        public static MBEvents.MBEventReturn<Entity, bool> Event_CanInspectEntity { get; } = new MBEvents.MBEventReturn<Entity, bool>(true, true);

        public InspectorCursor CursorLogic;
        public MBButton closeButton;

        public Shader fisheyeShader;
        private InspectorCamera inspectorCamera;
        /// <summary>
        /// Set only by the first instance to wake.
        /// </summary>
        public static UIInspector Instance { get; private set; }
        public Canvas mainCanvas;

        private List<GameObject> selectableObjects = new List<GameObject>();

        /// <summary>
        /// Sum of the move and aim stick directions from the last stick-driven cursor update.
        /// </summary>
        Vector2 input = Vector2.zero;
        Vector2 cursorPreviousPosition = Vector2.zero;
        /// <summary>
        /// Taken from onCancelInspectAKEvent of the last shown entity and posted when that card is
        /// dismissed by moving the cursor away.
        /// </summary>
        string mostRecentEntityInspectSound = string.Empty;

        Entity _currentSelectedEntity;
        public Entity currentSelectedEntity {
            get {
                return _currentSelectedEntity;
            }
            private set {
                _currentSelectedEntity = value;
            }
        }

        ItemBar itemBar;

        protected override void Awake()
        {
            base.Awake();

            // A later instance leaves Instance on the first one, registers no listeners and never
            // sets its own itemBar.
            if (Instance == null) {
                Instance = this;
                // Starting the search at the parent skips any Canvas on this object itself.
                mainCanvas = transform.parent.GetComponentInParent<Canvas>();
                itemBar = UIManager.Instance.GameLayer.ItemBar;
                Event_PrimaryAction.AddListener(UIInspectorEvent_UseSelectedItem);
                Event_SecondaryAction.AddListener(UIInspectorEvent_CastSelectedItem);
                Event_ExitInspector.AddListener(UIEvent_ExitInspector);

                UIManager.Instance.Event_InputCancel.AddListener(UIEvent_Cancel);

                entityInWorldSpace = true;
            }
        }

        protected void Start()
        {
        }

        protected override void Update()
        {
            base.Update();
            // Unfocused frames neither move the cursor nor pan the camera.
            if (!IsCurrentlyInFocus()) {
                return;
            }

            UpdateCursorPosition();
            UpdateCameraPosition();
        }

        /// <summary>
        /// Canvas-unit distance the cursor moved in the latest update, which gates picking.
        /// </summary>
        float cursorMoveDelta;
        /// <summary>
        /// On touch, the cursor stays centered after ResetCursorPosition until the pointer position
        /// differs from startMousePos.
        /// </summary>
        bool waitingForMouseMovement = false;
        Vector3 startMousePos;
        void UpdateCursorPosition() {
            if(!IsCurrentlyInFocus()) {
                return;
            }

            cursorPreviousPosition = Cursor.anchoredPosition;

            Vector2 newCursorPosition = cursorPreviousPosition;
            // We need to know the scale factor of the parent canvas
            float scaleFactor = 1 / mainCanvas.scaleFactor;

            // We don't need a world to canvas space calculation, we want the screen position from (0,0) to (screen.width, screen.height)
            // But we also need to account for the difference between screen coords and canvas coords, that's where the scale factor comes in
            if (InputExtensions.IsTouchOrMouse(PlayerInput.CurrentInputMode)) {
                if(waitingForMouseMovement && Input.mousePosition != startMousePos) {
                    waitingForMouseMovement = false;
                }
                
                if(!waitingForMouseMovement) {
                    // Example: canvas scale 2, mouse at (800, 600) on a 1920x1080 screen gives
                    // (400, 300), and the height offset below turns it into (400, -240).
                    newCursorPosition = Input.mousePosition * scaleFactor;

                    // Screen position origin is bottom left, but to match canvas coord system, we need to also take into account
                    // the canvas height, since we're setting the anchored position, which is top left, it needs to be offset by the height
                    newCursorPosition.y -= Screen.height * scaleFactor;
                }
            } else {
                // Both sticks drive the cursor at once, so the speed can exceed CursorSpeed when
                // both are pushed.
                input = Player.Instance.PlayerInput.MoveDirection + Player.Instance.PlayerInput.AimDirection;
                newCursorPosition = Cursor.anchoredPosition + input * (CursorSpeed * deltaTime);

                // Manually clamping the cursor position to the screen
                float clampedX = Mathf.Clamp(newCursorPosition.x, 0, Screen.width * scaleFactor);
                // Anchored y runs from 0 at the top down to minus the canvas height at the bottom,
                // so the clamp range is negative.
                float clampedY = Mathf.Clamp(newCursorPosition.y, -Screen.height * scaleFactor, 0);
                newCursorPosition = new Vector2(clampedX, clampedY);
            }

            // Actually moving the cursor here
            Cursor.anchoredPosition = newCursorPosition;

            // Calculating the distance only after the cursor has moved into position
            cursorMoveDelta = Vector2.Distance(cursorPreviousPosition, Cursor.anchoredPosition);
            // Picking runs only after the cursor has moved, because it compares against the new
            // position.
            CheckForValidInspectorDisplay();
        }

        /// <summary>
        /// Edge zones are 10% of the canvas size. For example, with scale 1 on 1920x1080 the camera
        /// pans left when x &lt; 192 and right when x &gt; 1728. Because y is never positive, its
        /// absolute value is compared: it pans up when |y| &lt; 108 and down when |y| &gt; 972.
        /// Both a horizontal and a vertical pan can fire in the same frame.
        /// </summary>
        void UpdateCameraPosition() {
            float scaleFactor = 1 / mainCanvas.scaleFactor;

            var minWidth = Screen.width * scaleFactor;
            var minHeight = Screen.height * scaleFactor;

            var panLeftSensitivity = minWidth / 10;
            var panRightSensitivity = minWidth - minWidth / 10;
            var panUpSensitivity = minHeight / 10;
            var panDownSensitivity = minHeight - minHeight / 10;

            if (Cursor.anchoredPosition.x < panLeftSensitivity) {
                inspectorCamera.MoveLeft();
            }
            if (Cursor.anchoredPosition.x > panRightSensitivity) {
                inspectorCamera.MoveRight();
            }
            
            if (Mathf.Abs(Cursor.anchoredPosition.y) < panUpSensitivity) {
                inspectorCamera.MoveUp();
            }
            if (Mathf.Abs(Cursor.anchoredPosition.y) > panDownSensitivity) {
                inspectorCamera.MoveDown();
            }
        }

        /// <summary>
        /// Puts the cursor at the canvas center, for example (960, -540) at scale 1 on 1920x1080.
        /// </summary>
        void ResetCursorPosition() {
            startMousePos = Input.mousePosition;
            waitingForMouseMovement = PlayerInput.CurrentInputMode == InputMode.Touch;
            
            float scaleFactor = 1 / mainCanvas.scaleFactor;
            Vector2 cursorPosition = new Vector2(Screen.width * scaleFactor / 2, -Screen.height * scaleFactor / 2);
            Cursor.anchoredPosition = cursorPosition;
            cursorPreviousPosition = Cursor.anchoredPosition;
            cursorMoveDelta = 0;
        }

        /// <summary>
        /// Gathers entities within InspectorObjectDistance of the player, skipping the player
        /// character, NoInspecting entities and any entity vetoed by Event_CanInspectEntity. An
        /// object with several colliders is added once per collider.
        /// </summary>
        private List<GameObject> GetSelectableObjects() {
            List<GameObject> gameObjects = new List<GameObject>();

            var colliders = Physics.OverlapSphere(Player.Instance.transform.position, Engine.Instance.CharacterAISettings.InspectorObjectDistance);
            foreach (var collider in colliders) {
                var entity = collider.GetComponent<Entity>();

                if (entity != null &&
                    entity.gameObject.GetComponent<PlayerCharacter>() == null &&
                    !entity.NoInspecting &&
                    Event_CanInspectEntity.Run(entity)) {
                    gameObjects.Add(entity.gameObject);
                }
            
            }
            
            return gameObjects;
        }

        /// <summary>
        /// Static buffer shared by both casts; hits beyond 100 are dropped.
        /// </summary>
        private static RaycastHit[] hits = new RaycastHit[100];
        void CheckForValidInspectorDisplay() {
            if (!IsCurrentlyInFocus()) {
                return;
            }

            // A still cursor keeps the current card, and the distance-based dismissal further down
            // is skipped too.
            if (cursorMoveDelta <= 0.1f) {
                return;
            }

            // The screen position has to be bottom left, and the anchor position is in the top left of the screen
            // So, we offset the screen height to get the correct reference point
            // Then, we also need to stretch the screen position to match the canvas, if they aren't equal
            Vector3 viewportPos = new Vector3(Cursor.anchoredPosition.x * mainCanvas.scaleFactor, Cursor.anchoredPosition.y * mainCanvas.scaleFactor + Screen.height, 0);
            Ray ray = WytchCamera.Instance.CameraComponent.ScreenPointToRay(viewportPos);

            // Casts to the main camera's far clip plane against the player's target layers, and
            // falls back to a sphere cast of spherecastRadius only when the thin ray hits nothing.
            var hitCount = Physics.RaycastNonAlloc(ray, hits, Camera.main.farClipPlane, (int)Player.Instance.targetLayerMask);

            if (hitCount == 0) {
                hitCount = Physics.SphereCastNonAlloc(ray, Player.Instance.spherecastRadius, hits, Camera.main.farClipPlane, (int)Player.Instance.targetLayerMask);
            }

            Entity foundEntity = null;
            Entity entityToShow = null;
            bool sameAsLast = false;

            Vector3 _cardPos = Vector3.zero;

            // For mobile we need to do the raycast against the UI layer for the item bar, so we aren't running inspected cards over them
            for(int i = 0; i < ItemBar.Instance.Inventory.Slots.Count; i++) {
                // Cursor offset from the slot's pivot, in canvas units, so it can be tested
                // against the slot's pivot-relative rect. If more than one slot contains the
                // cursor, the last one wins.
                Vector3 currentPoint = (1 / mainCanvas.scaleFactor) * (Cursor.position - ItemBar.Instance.SlotRectTransforms[i].position);
                if (ItemBar.Instance.Inventory.Slots[i].Item != null) {
                    if (ItemBar.Instance.SlotRectTransforms[i].rect.Contains(currentPoint)) {
                        foundEntity = ItemBar.Instance.Inventory.Slots[i].Item.Entity;
                        _cardPos = ItemBar.Instance.SlotRectTransforms[i].transform.position;
                        entityInWorldSpace = false;
                    }
                }
            }

            // Since the hit doesn't always hit the "center" of the object we need to find which object it "hit" the maximum in.
            float closestDistance = float.MaxValue;
            // Stays at the origin when the ray never meets the ground plane.
            Vector3 inspectPointOnGround = Vector3.zero; // Physics cast is not entirely correct, it always hits the "closest" object from the camera perspective, which isn't that great.

            // We need to calculate the closest inspect card object from the object's center x and center z coordinates to the world position of the original inspection point when it was opened.
            Plane setupPlane = new Plane(Vector3.up, Vector3.zero);
            if(setupPlane.Raycast(ray, out var dist)) {
                inspectPointOnGround = ray.GetPoint(dist);
            }

            // Code to allow the hitbox to pick up AI second colliders 
            if (foundEntity != null) {
                // An item-bar hit takes priority, so world hits are ignored.
                hitCount = 0;
            }
            for (int i = 0; i < hitCount; i++) {
                var hit = hits[i];

                // Colliders that carry an Area component are skipped.
                if(hit.collider == null || hit.collider.TryGetComponent<Area>(out var area)) {
                    continue;
                }

                if (hit.collider != null) {
                    var entity = hit.collider.GetComponentInParent<Entity>();

                    if (entity != null && !entity.NoInspecting) {
                        // The winner is the entity whose flattened center is nearest the ground
                        // point under the cursor. Example: ground point (2,0,3), entity A center
                        // (2,1,5) gives 2, and entity B center (3,5,3) gives 1, so B wins. Ties
                        // keep the earlier hit.
                        var center = entity.GetColliderCenter();
                        center.y = 0;

                        var currentDistance = Vector3.Distance(center, inspectPointOnGround);
                        if (currentDistance < closestDistance) {
                            closestDistance = currentDistance;
                            foundEntity = entity;
                            // The card uses the full center, not the flattened one.
                            _cardPos = entity.GetColliderCenter();
                            entityInWorldSpace = true;
                        }
                    }
                }
            }

            if (foundEntity != null) {
                // Re-picking the current entity opens nothing new and repeats no side effects.
                if (currentSelectedEntity == foundEntity) {
                    sameAsLast = true;
                } else {
                    entityToShow = foundEntity;
                }
            }

            if(entityToShow != null && !sameAsLast) {
                currentSelectedEntity = entityToShow;
                mostRecentEntityInspectSound = entityToShow.onCancelInspectAKEvent;
                SetInspectorCard(currentSelectedEntity, _cardPos, entityInWorldSpace);
                CursorLogic.LockOn(currentSelectedEntity.GetColliderCenter());

                // These side effects and the recipe grant below run every time an entity becomes
                // newly selected, including reselection after picking something else.
                DoEventOnInspection inspectionEvent = currentSelectedEntity.GetComponent<DoEventOnInspection>();
                if (inspectionEvent) {
                    inspectionEvent.DoEvents();
                }

                Recipe recipe = currentSelectedEntity.GetComponent<Recipe>();
                if (recipe != null) {
                    Player.Instance.Event_AddRecipe.Run(recipe);
                    UICrafting.Event_UpdateRecipes.Run();
                }

                EntityInspected.Run(currentSelectedEntity);

                if (entityToShow.onInspectAKEvent != string.Empty) {
                    WytchAudio.PostEvent(entityToShow.onInspectAKEvent, gameObject);
                } else {
                    // Without an entity-specific sound, the generic inspect sound plays at most
                    // once every 0.25 real-time seconds.
                    if (lastInspectSound < Time.realtimeSinceStartup - 0.25f) {
                        WytchAudio.PostEvent("Play_sfx_ui_inspect", gameObject);
                        lastInspectSound = Time.realtimeSinceStartup;
                    }
                }
            }

            // Hide already inspect card if moving the cursor away
            // So that we don't need to cancel inspect per object
            if (InspectorCard.isActiveAndEnabled) {
                // Dismissal is checked only while the card's scale is exactly one.
                if (InspectorCard.Rect.localScale == Vector3.one) {
                    if (GetRectToPointDistance(InspectorCard.Rect, InspectorCard.inspectorCursor.position) > cardDismissDistance) {
                        InspectorCard.gameObject.SetActive(false);
                        if (CursorLogic.isLockedOn) {
                            CursorLogic.ReleaseLockOn();
                        }
                        itemBar.LoseFocus();
                        currentSelectedEntity = null;
                        if (mostRecentEntityInspectSound != string.Empty) {
                            WytchAudio.PostEvent(mostRecentEntityInspectSound, gameObject);
                        } else { 
                            WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a screen rect from the bottom-left world corner and the rect size times the
        /// canvas scale, then returns the point's distance to it, which is 0 inside. Example: rect
        /// (100,100) to (300,200) and point (350,120) give dx 50, dy 0, distance 50.
        /// </summary>
        private float GetRectToPointDistance(RectTransform rt, Vector3 _point) {
            Vector3[] v = new Vector3[4];
            rt.GetWorldCorners(v);

            var middlePoint = v[0];
            Vector2 a = new Vector2(mainCanvas.scaleFactor * rt.rect.size.x, mainCanvas.scaleFactor * rt.rect.size.y);

            var rect = new Rect(middlePoint, a);
            float dx = Mathf.Max(rect.min.x - _point.x, 0, _point.x - rect.max.x);
            float dy = Mathf.Max(rect.min.y - _point.y, 0, _point.y - rect.max.y);
            
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// An open card is closed and the lock released before the card is repositioned,
        /// reactivated and filled through the event.
        /// </summary>
        public void SetInspectorCard(Entity targetEntity, Vector3 targetPosition, bool entityInWorldSpace) {
            if (InspectorCard.isActiveAndEnabled) {
                InspectorCard.gameObject.SetActive(false);
                if (CursorLogic.isLockedOn) {
                    CursorLogic.ReleaseLockOn();
                }
            }

            InspectorCard.SetToTargetPosition();
            InspectorCard.gameObject.SetActive(true);

            Event_SendInspectorCardDataFromInspector.Run(targetEntity, targetPosition, entityInWorldSpace);
        }

        /// <summary>
        /// Entering inspection pauses the game, hands camera control from WytchCamera to a freshly
        /// added InspectorCamera and tweens to the inspector FOV. It also sends the nearby
        /// inspectable objects for highlighting once.
        /// </summary>
        public override void GainFocus() {
            ResetCursorPosition();

            CursorLogic.StartCursor();

            base.GainFocus();

            Show();

            Engine.Instance.Event_GamePaused.Run();
            WytchCamera.Instance.enabled = false;

            var camComponent = WytchCamera.Instance.CameraComponent;

            // A running FOV tween is completed first so two tweens never drive fieldOfView
            // together; SetUpdate(true) lets the new one run independently of Unity's time scale.
            if (cameraFOVTweener != null && cameraFOVTweener.IsActive()) {
                cameraFOVTweener.Complete();
            }

            cameraFOVTweener = DOTween.To(() => {
                return camComponent.fieldOfView;
            }, (float x) => camComponent.fieldOfView = x, Engine.Instance.CameraSettings.InspectorCameraFOV, 0.2f).SetUpdate(true).SetEase(Ease.OutSine);

            inspectorCamera = WytchCamera.Instance.gameObject.AddComponent<InspectorCamera>();

            selectableObjects = GetSelectableObjects();
            
            RenderEvents.Instance.SendHighlightedObjects.Run(selectableObjects);

            closeButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Shared by GainFocus and LoseFocus so each can finish the other's tween.
        /// </summary>
        private DG.Tweening.Core.TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> cameraFOVTweener;
        /// <summary>
        /// Reverses GainFocus: unpauses, clears the selection, tweens back to the default FOV,
        /// removes the InspectorCamera and any Fisheye, and re-enables WytchCamera.
        /// </summary>
        public override void LoseFocus() {
            base.LoseFocus();

            Hide();
            
            Engine.Instance.Event_GameUnpaused.Run();
            var camComponent = WytchCamera.Instance.CameraComponent;
            currentSelectedEntity = null;

            if (cameraFOVTweener != null && cameraFOVTweener.IsActive()) {
                cameraFOVTweener.Complete();
            }

            cameraFOVTweener = DOTween.To(() => {
                return camComponent.fieldOfView;
            }, (float x) => camComponent.fieldOfView = x, Engine.Instance.CameraSettings.DefaultCameraFOV, 0.2f).SetUpdate(true).SetEase(Ease.OutSine);

            Fisheye fisheye = WytchCamera.Instance.gameObject.GetComponent<Fisheye>();

            WytchCamera.Instance.enabled = true;
            Destroy(inspectorCamera);
            if (fisheye != null) {
                Destroy(fisheye);
            }
            inspectorCamera = null;
            closeButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Real-time seconds when the generic inspect sound last played.
        /// </summary>
        double lastInspectSound = 0;
        public override void Show() {
            Cursor.gameObject.SetActive(true);
            CursorLogic.StartCursor();
            WytchAudio.PostEvent("Play_sfx_ui_toggleInspection", gameObject);
        }

        /// <summary>
        /// Also closes any open card and releases the cursor lock; Show and Hide play the same
        /// toggle sound.
        /// </summary>
        public override void Hide() {
            InspectorCard.gameObject.SetActive(false);
            if (CursorLogic.isLockedOn) {
                CursorLogic.ReleaseLockOn();
            }
            Cursor.gameObject.SetActive(false);
            CursorLogic.EndCursor();
            WytchAudio.PostEvent("Play_sfx_ui_toggleInspection", gameObject);
        }

        #region Input Event Handling
        /// <summary>
        /// Needs only a non-empty selected slot; the use itself is left to the player event's
        /// listeners.
        /// </summary>
        void UIInspectorEvent_UseSelectedItem() {
            var slot = itemBar.SelectedInventorySlot;

            if (!slot.IsEmpty) {
                WytchAudio.PlayUINavSound(gameObject);
                Player.Instance.Event_OnInspectorUseSelectedItemButton.Run();
            } else {
                WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
            }
        }

        /// <summary>
        /// Builds a CAST request that targets the currently selected entity with the selected
        /// slot's item, and clears the highlight first.
        /// </summary>
        void UIInspectorEvent_CastSelectedItem() {
            var slot = itemBar.SelectedInventorySlot;

            if (!slot.IsEmpty) {
                InspectorInteractionData data = default(InspectorInteractionData);
                data.target = currentSelectedEntity.gameObject;
                data.item = slot.ItemName;
                data.type = InspectorInteractionType.CAST;

                RenderEvents.Instance.SendHighlightedObject.Run(null);
                WytchAudio.PlayUINavSound(gameObject);
                Player.Instance.Event_OnInspectorCastSelectedItemButton.Run(data);
            } else {
                WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
            }
        }

        void UIInspectorEvent_ToggleInspection() {
            if (!IsCurrentlyInFocus()) {
                return;
            }

            UIEvent_Cancel();
        }

        void UIEvent_ExitInspector() {
            ExitInspector();
        }

        public void ExitInspector() {
            if (!IsCurrentlyInFocus()) {
                return;
            }

            if(CursorLogic.isLockedOn) {
                CursorLogic.ReleaseLockOn();
            }

            WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);

            RenderEvents.Instance.SendHighlightedObject.Run(null);
            
            UIManager.Instance.SetFocus(Focus.GAME);

            currentSelectedEntity = null;
        }

        /// <summary>
        /// Cancel works in two stages: while the item bar has focus it only closes the card and
        /// drops item-bar focus, staying in the inspector; otherwise it leaves for game focus like
        /// ExitInspector.
        /// </summary>
        void UIEvent_Cancel() {
            if (!IsCurrentlyInFocus()) {
                return;
            }

            if (itemBar.HasFocus) {
                InspectorCard.gameObject.SetActive(false);
                
                if (CursorLogic.isLockedOn) {
                    CursorLogic.ReleaseLockOn();
                }

                itemBar.LoseFocus();
                currentSelectedEntity = null;
                
                WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
                
            } else {
                if(CursorLogic.isLockedOn) {
                    CursorLogic.ReleaseLockOn();
                }

                WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject);
                
                RenderEvents.Instance.SendHighlightedObject.Run(null);
                
                UIManager.Instance.SetFocus(Focus.GAME);

                currentSelectedEntity = null;
            }
        }
        #endregion
    }
}
