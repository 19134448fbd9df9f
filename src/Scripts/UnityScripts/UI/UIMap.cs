/*
 * Runs the in-game map layer as a singleton. Awake hooks it to input, zoom and console events, and
 * InitializeMap must run before Update does anything, because Update returns until IsReady is set.
 * While the gameplay layer is current, Update records fog-of-war visits on a timer and recentres
 * on the player. While the map itself is focused, it pans, zooms and picks the icon under the
 * cursor. Show projects the saved visited positions through the map camera into a fog mask,
 * spawns, reveals and places icons, and fades in; Hide destroys the icons and resets pan and zoom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using TMPro;

namespace Wytchwood
{
    public class UIMap : UILayer
    {
        /// <summary>
        /// Set only by the first UIMap whose Awake runs. A later instance registers nothing and
        /// keeps IsReady false, so its Update exits after base.Update.
        /// </summary>
        public static UIMap Instance { get; private set; }
        //Events
        public static MBEvents.MBEvent<Entity, Vector3, bool> Event_SendInspectorCardDataFromMap { get; } = new MBEvents.MBEvent<Entity, Vector3, bool>();
        public static MBEvents.MBEvent<Sprite> Event_SendMapData { get; } = new MBEvents.MBEvent<Sprite>();
        /// <summary>
        /// Carries a zoom rate, not an absolute scale. UIMapEvent_SendMapZoomData stores it and
        /// UpdateMapZoom applies it every frame.
        /// </summary>
        public static MBEvents.MBEvent<float> Event_SendMapZoomData { get; } = new MBEvents.MBEvent<float>();
        /// <summary>
        /// Raised to end a pointer drag. UIEvent_EndDrag clears dragging only while the map is in
        /// focus.
        /// </summary>
        public static MBEvents.MBEvent Event_EndDrag { get; } = new MBEvents.MBEvent();

        [Header("Main Components")]
        public UIBook UIBook;
        [Space]
        public GameObject MapRoot;
        public RawImage MapImage;
        public Image MapFrame;
        public RectTransform MapIconLayer;
        public RectTransform NoDataFoundWarning;
        [Space]
        public MapIcon PlayerIcon;
        public Transform MapIconParent;
        public EntityInfoDisplay infoPane;

        public RectTransform Cursor;
        public Button MapPinTemplate;
        public RectTransform MapRect;
        /// <summary>
        /// In world units. A non-permanent icon is revealed if any recorded visited position lies
        /// within this distance of its entity.
        /// </summary>
        public float mapIconRevealDistance = 10f;
        public WytchQuestObjective findGoatObjective;

        public Image OverlayImage;
        public TextMeshProUGUI mapTitle;
        public float MapFadeInTime = 0.5f;
        /// <summary>
        /// Accumulates only while the gameplay layer is current and is reset to zero each time
        /// UpdateFogOfWar runs from Update.
        /// </summary>
        private float fogOfWarUpdateTimer = 0f;
        [HideInInspector] public MapIcon currentSelectedMapIcon { get; private set; }
        [HideInInspector] public bool IsReady { get; private set; }

        private List<MapIcon> mapIcons = new List<MapIcon>();
        private Vector2 mapPositionInput = Vector2.zero;
        /// <summary>
        /// Pan offset. UpdateMapView and UpdateMapZoom set MapRect.anchoredPosition to this times
        /// the current scale; FocusMapToPlayer writes the same value to both.
        /// </summary>
        private Vector2 rootPosition = Vector3.zero;
        private MapInformation mapInfo;
        private MapInformation mapReferenceInfo;
        private MapCamera mapCamera;
        /// <summary>
        /// Zoom rate, multiplied by MapZoomSpeed and deltaTime each frame. It keeps its last value
        /// until another zoom event arrives.
        /// </summary>
        private float mapZoomValue = 0f;
        private bool mapSpeedUp = false;
        private CreateFogMask createFogMask;
        private Sprite mapData;
        public bool dragging;
        /// <summary>
        /// Compared against the squared screen distance from mouse to icon, so 600 is a radius of
        /// about 24.5 pixels.
        /// </summary>
        public float cursorToMapIconSelectionDistance = 600;
        /// <summary>
        /// Screen-space distance from an icon's rect edge beyond which the selected icon may be
        /// deselected.
        /// </summary>
        public float cardDismissDistance;
        /// <summary>
        /// lastData and lastInfo cache the save data for one MapInformation so GetMapData doesn't
        /// query SaveManager every call.
        /// </summary>
        private MapInformationData lastData;
        private MapInformation lastInfo;
        private Vector2 lastAddedPos;
        /// <summary>
        /// Minimum world distance between recorded visited positions; also checked against the most
        /// recently added one.
        /// </summary>
        private const float ADDPOSDISTANCE = 8f;
        /// <summary>
        /// Radius handed to CreateMask for each visited point, in the same map-rect units the
        /// points are converted to in Show.
        /// </summary>
        private const float FogBrushRadius = 420f;
        
        protected override void Awake()
        {
            // Only the first instance subscribes and prepares the fog mask; duplicates skip
            // everything here.
            if(Instance == null)
            {
                Instance = this;
                IsReady = false;
                Event_EndDrag.AddListener(UIEvent_EndDrag);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputCancel.AddListener(UIEvent_Cancel);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputMapSpeedUp_OnDown.AddListener(UIEvent_MapSpeedUp_OnDown);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputMapSpeedUp_OnUp.AddListener(UIEvent_MapSpeedUp_OnUp);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_OnEnterMap.AddListener(UIManagerEvent_OnEnterMap);
                MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Event_InputExit.AddListener(UIEvent_Exit);
                MBEvents.MBConsole.AddCommandAction(ShowAllMap);
                MBEvents.MBConsole.AddCommandAction(ResetMap);
                MBEvents.MBConsole.AddCommandAction(Teleport);
                Event_SendMapZoomData.AddListener(UIMapEvent_SendMapZoomData);
                // Needs a CreateFogMask on the same GameObject. It is initialised and cleared
                // once, and Show later builds the mask from visited points.
                createFogMask = GetComponent<CreateFogMask>();
                createFogMask.Init();
                createFogMask.ClearMask();
            }
        }

        public void InitializeMap(Sprite mapSprite)
        {
            // FindObjectsOfTypeAll also returns inactive objects, which is needed because
            // UpdateFogOfWar activates the camera later. The first result is taken, so the array
            // must not be empty.
            MapCamera[] cameras = Resources.FindObjectsOfTypeAll<MapCamera>();
            mapCamera = cameras[0];
            mapData = mapSprite;
            UpdateMapInformationData();
            // Set last, after the camera, sprite and map information exist, because Update and
            // Show use all three.
            IsReady = true;
        }

        /// <summary>
        /// Makes Update return early again. mapInfo, mapData and icons are left as they are.
        /// </summary>
        public void ClearMap()
        {
            mapCamera = null;
            IsReady = false;
        }

        /// <summary>
        /// Polls every 0.01 seconds until the Engine reports it is initialized, then binds the
        /// player icon to the player's transform and caches its RectTransform.
        /// </summary>
        private IEnumerator Start()
        {
            while(!MBEvents.MonoBehaviourSingleton<Engine>.Instance.IsInitialized)
            {
                yield return new WaitForSeconds(0.01f);
            }
            PlayerIcon.ReferenceObjectTransform = Player.Instance.transform;
            PlayerIcon.RectTransform = PlayerIcon.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Clear only empties the list; the icon objects themselves are destroyed by
        /// DestroyMapIcons, which Hide calls before the next Show repopulates.
        /// </summary>
        public void PopulateIcons()
        {
            mapIcons.Clear();

            MapIconHandler[] mapIconHandlers = FindObjectsOfType<MapIconHandler>();
            // Handlers without a prefab or whose object is inactive get no icon.
            for(int i = 0; i < mapIconHandlers.Length; i++)
            {
                if(mapIconHandlers[i].MapIconPrefab == null)
                {
                    continue;
                }
                if(!mapIconHandlers[i].gameObject.activeInHierarchy)
                {
                    continue;
                }
                GameObject icon = Instantiate(mapIconHandlers[i].MapIconPrefab, MapIconParent);
                MapIcon mapIcon = icon.GetComponent<MapIcon>();
                if(mapIcon == null)
                {
                    Debug.LogError($"Map Icon Prefab didnt have map icon component: {mapIconHandlers[i].MapIconPrefab}", mapIconHandlers[i].MapIconPrefab);
                    // A bare MapIcon is added so the icon can still be initialised, tracked and
                    // scaled like the others.
                    mapIcon = icon.AddComponent<MapIcon>();
                }
                mapIcon.Initialize(mapIconHandlers[i].transform);
                mapIcons.Add(mapIcon);
                // Marks on the handler that an icon has been spawned for it.
                mapIconHandlers[i].iconExists = true;
            }
        }

        public void DestroyMapIcons()
        {
            foreach(MapIcon icon in mapIcons)
            {
                Destroy(icon.gameObject);
            }
            mapIcons.Clear();
        }

        protected override void Update()
        {
            base.Update();
            if(!IsReady)
            {
                return;
            }
            // The fog timer and the recentring run only while the gameplay layer is current, so
            // the map is already centred on the player when it opens.
            if(MBEvents.MonoBehaviourSingleton<UIManager>.Instance.CurrentLayer == MBEvents.MonoBehaviourSingleton<UIManager>.Instance.GameLayer)
            {
                fogOfWarUpdateTimer += deltaTime;
                if(fogOfWarUpdateTimer >= MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.FogOfWarUpdateTime)
                {
                    fogOfWarUpdateTimer = 0f;
                    UpdateFogOfWar();
                }
                FocusMapToPlayer();
            }

            // Everything below needs the map to be the focused layer.
            if(MBEvents.MonoBehaviourSingleton<UIManager>.Instance.CurrentLayer != this)
            {
                return;
            }
            if(PlayerInput.CurrentInputMode == InputMode.Gamepad)
            {
                // Gamepad pans with both sticks summed, and the cursor stays fixed at the centre
                // of its parent.
                mapPositionInput = Player.Instance.PlayerInput.MoveDirection + Player.Instance.PlayerInput.AimDirection;
                Cursor.anchoredPosition = Vector2.zero;
            }
            else if(PlayerInput.CurrentInputMode.IsTouchOrMouse())
            {
                // Touch or mouse pans with the aim direction plus, while dragging, the negated
                // mouse delta divided by the canvas scale factor. With a scale factor of 2, a
                // 10-unit mouse move adds 5 units.
                Vector2 min = Player.Instance.PlayerInput.AimDirection;
                Vector2 max = Vector2.zero;
                if(dragging)
                {
                    Vector2 pos = new Vector2(-PlayerInput.Instance.rwPlayer.GetAxis(RWInput.MouseX), -PlayerInput.Instance.rwPlayer.GetAxis(RWInput.MouseY));
                    float factor = 1f/UIInspector.Instance.mainCanvas.scaleFactor;
                    max = (pos * factor);
                }
                mapPositionInput = min + max;
                if(PlayerInput.CurrentInputMode ==InputMode.KeyboardMouse)
                {
                    // Only keyboard-and-mouse moves the cursor to the mouse, converted into the
                    // cursor parent's local space through the canvas camera; touch keeps it
                    // centred.
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(Cursor.transform.parent as RectTransform, Input.mousePosition, UIInspector.Instance.mainCanvas.worldCamera, out Vector2 targetPos);
                    Cursor.anchoredPosition = targetPos;
                }
                else
                {
                    Cursor.anchoredPosition = Vector2.zero;
                }
            }
            // Pan is applied first, then zoom rebuilds the anchored position from rootPosition at
            // the new scale, and icon picking runs last on the settled layout.
            UpdateMapView();
            UpdateMapZoom();
            CheckForValidInspectorDisplay();
        }

        /// <summary>
        /// Spawns one icon for an entity created after Show. spawner must be non-null because its
        /// name is read. Unlike PopulateIcons, this does not check for a missing prefab or MapIcon
        /// component.
        /// </summary>
        public void AddMapIconAtRuntime(Entity targetEntitiy, GameObject spawner)
        {
            if(targetEntitiy == null)
            {
                return;
            }
            if(targetEntitiy.GetComponent<MapIconHandler>() == null)
            {
                return;
            }
            MapIconHandler mapIconHandler = targetEntitiy.GetComponent<MapIconHandler>();
            GameObject icon = Instantiate(mapIconHandler.MapIconPrefab, MapIconParent);
            icon.name = "Generated by " + spawner.name + ": " + targetEntitiy.name;
            MapIcon mapIcon = icon.GetComponent<MapIcon>();
            mapIcon.Initialize(mapIconHandler.transform);
            mapIcons.Add(mapIcon);
            mapIconHandler.iconExists = true;
        }

        public void RemoveMapIconAtRuntime(Entity targetEntity)
        {
            if(targetEntity == null)
            {
                return;
            }
            if(targetEntity.GetComponent<MapIconHandler>() == null)
            {
                return;
            }
            // List.Remove with a null icon just returns false, so an entity without an icon only
            // reaches the null check.
            MapIcon icon = GetAssociatedMapIcon(targetEntity);
            mapIcons.Remove(icon);
            if(icon != null)
            {
                Destroy(icon.gameObject);
            }
        }

        /// <summary>
        /// Hides or shows the icon of an entity without destroying it; does nothing if the entity
        /// has no icon.
        /// </summary>
        public void ToggleMapIcon(Entity targetEntity, bool active)
        {
            if(targetEntity == null)
            {
                return;
            }
            MapIcon icon = GetAssociatedMapIcon(targetEntity);
            if(icon == null)
            {
                return;
            }
            icon.gameObject.SetActive(active);
        }

        /// <summary>
        /// Linear search that returns the first icon whose entity matches, or null.
        /// </summary>
        public MapIcon GetAssociatedMapIcon(Entity targetEntity)
        {
            foreach(MapIcon icon in mapIcons)
            {
                if(icon.ReferenceObjectEntity == targetEntity)
                {
                    return icon;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans icons in list order. An icon within the mouse radius is chosen at once and the
        /// scan stops. An icon whose rect contains the cursor becomes the candidate, and later
        /// icons overwrite earlier ones. An icon far from both cursor and mouse deselects itself if
        /// it is the current selection. A new selection is made only when the candidate differs
        /// from the current one.
        /// </summary>
        private void CheckForValidInspectorDisplay()
        {
            MapIcon closestValidSelectableMapIcon = null;
            MapIcon newSelection = null;
            bool initializeFadeInTween = false;
            for(int i = 0; i < mapIcons.Count; i++)
            {
                // Uses the real mouse position regardless of input mode, while the rect test below
                // uses the Cursor transform.
                Vector3 dist = Input.mousePosition - mapIcons[i].RectTransform.position;
                if(dist.sqrMagnitude < cursorToMapIconSelectionDistance) //do a special check for mouse, if they are close enough then they want to select it no matter if they were pointing at it
                {
                    if(!mapIcons[i].gameObject.activeInHierarchy || mapIcons[i].ReferenceObjectEntity == null)
                    {
                        break; //dont select icon if its not active because we are using a fast check
                    }
                    closestValidSelectableMapIcon = mapIcons[i];
                    break; //we found our valid check, break early
                }
                else if(GetRectToPointDistance(mapIcons[i].RectTransform, Cursor.position) == 0f)
                {
                    if(mapIcons[i].gameObject.activeInHierarchy) //need to check if icon is active because for some reason RectTransform stays interactable even if the gameobject is setactive false
                    {
                        if(mapIcons[i].ReferenceObjectEntity != null)
                        {
                            closestValidSelectableMapIcon = mapIcons[i];
                        }
                    }
                }
                else
                {
                    if(GetRectToPointDistance(mapIcons[i].RectTransform, Cursor.position) > cardDismissDistance)
                    {
                        if(dist.sqrMagnitude > cursorToMapIconSelectionDistance)
                        {
                            if(mapIcons[i] == currentSelectedMapIcon)
                            {
                                infoPane.ResetValues();
                                currentSelectedMapIcon = null;
                                WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject, false);
                            }
                        } 
                    }
                }
            }

            if(closestValidSelectableMapIcon != null)
            {
                if(currentSelectedMapIcon == closestValidSelectableMapIcon)
                {
                    // When the candidate is already selected, nothing is changed or replayed.
                    initializeFadeInTween = true;
                }
                else
                {
                    newSelection = closestValidSelectableMapIcon;
                }
            }

            if(newSelection != null && !initializeFadeInTween)
            {
                currentSelectedMapIcon = newSelection;
                infoPane.DisplayValues(currentSelectedMapIcon.ReferenceObjectEntity);
                WytchAudio.PlayUINavSound(gameObject);
            }
        }

        /// <summary>
        /// Returns 0 when the point is inside the rect, otherwise the straight distance to its
        /// nearest edge. For a rect spanning x 100 to 140 and a point at x 150 with y inside, dx is
        /// max(-50, 0, 10) = 10 and the result is 10.
        /// </summary>
        private float GetRectToPointDistance(RectTransform rt, Vector3 _point)
        {
            Vector3[] rtCorners = new Vector3[4];
            rt.GetWorldCorners(rtCorners);
            Vector3 bottomLeft = rtCorners[0];
            // The rect is rebuilt from the bottom-left world corner and the local size times the
            // canvas scale factor, so it matches screen units.
            Vector2 rectDimensions = new Vector2(UIInspector.Instance.mainCanvas.scaleFactor * rt.rect.size.x, UIInspector.Instance.mainCanvas.scaleFactor * rt.rect.size.y);
            Rect rect = new Rect(bottomLeft, rectDimensions);

            float dx = Mathf.Max(new []{rect.min.x - _point.x, 0, _point.x - rect.max.x});
            float dy = Mathf.Max(new []{rect.min.y - _point.y, 0, _point.y - rect.max.y});
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        public void SetInspectorCard(Entity _entity, Vector3 _position, bool _inWorldSpace)
        {

            

        }

        /// <summary>
        /// Prefers the referenced scene's map info over the current one and returns null when
        /// neither exists. Data is loaded from the save under the key of the info's parent object
        /// name plus "_map", and cached until the info changes.
        /// </summary>
        private MapInformationData GetMapData()
        {
            MapInformation mapDataInfo = mapReferenceInfo != null ? mapReferenceInfo : mapInfo;
            if(mapDataInfo == null)
            {
                return null;
            }
            if(mapDataInfo == lastInfo)
            {
                return lastData;
            }
            lastInfo = mapDataInfo;
            string parentName = mapDataInfo.transform.parent.name;
            lastData = SaveManager.Instance.GetData<MapInformationData>(parentName + "_map", parentName);
            return lastData;
        }

        /// <summary>
        /// Speed doubles while speed-up is held and is divided by the current scale, so panning
        /// covers the same screen distance at any zoom. With MapMoveSpeed 100, scale 2, input x of
        /// 1 and deltaTime 0.1, root x drops by 5 and the anchored position by 10, the same as at
        /// scale 1.
        /// </summary>
        private void UpdateMapView()
        {
            Vector2 _rootPosition = rootPosition;
            float zoomInv = 1 / MapRect.localScale.x;
            float speed = mapSpeedUp ? MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.MapMoveSpeed * 2 : MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.MapMoveSpeed;
            speed *= zoomInv;
            float x = _rootPosition.x - mapPositionInput.x * (speed * deltaTime);
            float y = _rootPosition.y - mapPositionInput.y * (speed * deltaTime);
            // Pan is limited to half the map's width and height in each direction.
            x = Mathf.Clamp(x, MapRect.rect.width / 2 * -1, MapRect.rect.width / 2);
            y = Mathf.Clamp(y, MapRect.rect.height / 2 * -1, MapRect.rect.height / 2);
            rootPosition = new Vector2(x, y);
            Vector2 scaledRootPosition = rootPosition * MapRect.localScale.x;
            MapRect.anchoredPosition = new Vector2(scaledRootPosition.x, scaledRootPosition.y);
        }

        /// <summary>
        /// Adds the zoom rate times MapZoomSpeed times deltaTime to the current scale and clamps it
        /// between MinZoomSize and MaxZoomSize. The anchored position is recomputed from
        /// rootPosition so the pan follows the new scale.
        /// </summary>
        private void UpdateMapZoom()
        {
            float newZoom = MapRect.localScale.x + (mapZoomValue * (MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.MapZoomSpeed * deltaTime));
            newZoom = Mathf.Clamp(newZoom, MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.MinZoomSize, MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.MaxZoomSize);
            MapRect.localScale = new Vector3(newZoom, newZoom, newZoom);
            MapRect.anchoredPosition = rootPosition * newZoom;
            UpdateIconScales();
        }

        private void UpdateIconScales()
        {
            PlayerIcon.UpdateScale(MapRect);
            foreach(MapIcon icon in mapIcons)
            {
                icon.UpdateScale(MapRect);
            }
        }

        /// <summary>
        /// Console command: removing the material shows the map image without the fog mask.
        /// ResetMap puts the mask material back.
        /// </summary>
        public void ShowAllMap()
        {
            MapImage.material = null;
        }

        public void ResetMap()
        {
            MapImage.material = createFogMask.Material;
        }

        /// <summary>
        /// Console command that moves the player to the cursor's map point. The cursor position is
        /// made relative to the map's lower-left, stretched by screen size over map size, and used
        /// as a screen point for the map camera. The ray is intersected with the y = 0 plane and
        /// the player is warped there at their current height. Needs InitializeMap to have set
        /// mapCamera.
        /// </summary>
        public void Teleport()
        {
            Camera cam = mapCamera.cameraComponent;
            
            Vector3 mousePosition = Cursor.anchoredPosition;
            Vector3 mapPosition = MapRect.anchoredPosition - new Vector2(MapRect.rect.width / 2, MapRect.rect.height / 2);
            Vector3 localMousePosition = mousePosition - mapPosition;

            float canvasWidthRatio = Screen.width / MapRect.rect.width;
            float canvasHeightRatio = Screen.height / MapRect.rect.height;

            localMousePosition = new Vector3(localMousePosition.x * canvasWidthRatio, localMousePosition.y * canvasHeightRatio, localMousePosition.z);

            Ray ray = cam.ScreenPointToRay(localMousePosition);
            Plane plane = new Plane(Vector3.up, Vector3.zero);
            float distance = 0f;
            if(plane.Raycast(ray, out distance))
            {
                Vector3 inhitPoint = ray.GetPoint(distance);
                Vector3 hitPoint = new Vector3(inhitPoint.x, Player.Instance.transform.position.y, inhitPoint.z);
                PlayerCharacter.Instance.NavMeshAgent.ResetPath();
                PlayerCharacter.Instance.NavMeshAgent.Warp(hitPoint);
            }
        }

        private void UpdateFogOfWar()
        {
            // Nothing is recorded without map info, or when the scene borrows another scene's map
            // data.
            if(mapInfo == null)
            {
                return;
            }
            if(!string.IsNullOrEmpty(mapInfo.SceneToReferenceMapData))
            {
                return;
            }
            MapInformationData data = GetMapData();
            
            // The map camera is activated on every call, before the distance checks can return.
            mapCamera.gameObject.SetActive(true);
            Vector3 playerPos = Player.Instance.transform.position;
            // Records only when at least 8 units from both the last added point and every stored
            // point. With a point at (0,0,0), a player at (5,0,0) is skipped and a player at
            // (9,0,0) is added.
            if(Vector3.Distance(lastAddedPos, playerPos) < ADDPOSDISTANCE)
            {
                return;
            }
            foreach(Vector3 pos in data.visitedPositions)
            {
                if(Vector3.Distance(pos, playerPos) < ADDPOSDISTANCE)
                {
                    return;
                }
            }
            lastAddedPos = playerPos;
            data.visitedPositions.Add(playerPos);
        }

        /// <summary>
        /// Icons whose entity is missing, has no MapIconHandler, or is marked neverDisplayIcon are
        /// left in their current state. Permanent icons are forced active. All others are active
        /// only if revealed by a visited position within mapIconRevealDistance.
        /// </summary>
        private void UpdateHiddenIcons()
        {
            MapInformationData data = GetMapData();
            if(data == null)
            {
                return;
            }

            foreach(MapIcon mapIcon in mapIcons)
            {
                if(mapIcon.ReferenceObjectEntity == null)
                {
                    continue;
                }
                if(mapIcon.ReferenceObjectEntity.GetComponent<MapIconHandler>() == null)
                {
                    continue;
                }
                MapIconHandler handler = mapIcon.ReferenceObjectEntity.GetComponent<MapIconHandler>();
                if(handler.neverDisplayIcon)
                {
                    continue;
                }
                if(handler.permanent) //always show it, mark as relevealed even if it isnt
                {
                    if(!mapIcon.gameObject.activeInHierarchy)
                    {
                        mapIcon.gameObject.SetActive(true);
                    }
                    continue;
                }
                else
                {
                    // Reset before the check, so an icon whose entity has moved away from every
                    // visited point becomes hidden again.
                    mapIcon.revealed = false;
                    foreach(Vector3 visitedPos in data.visitedPositions)
                    {
                        if(Vector3.Distance(visitedPos, mapIcon.ReferenceObjectEntity.transform.position) <= mapIconRevealDistance)
                        {
                            mapIcon.revealed = true;
                            break;
                        }
                    }
                    if(mapIcon.revealed)
                    {
                        mapIcon.gameObject.SetActive(true);
                    }
                    else
                    {
                        mapIcon.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a square mask with a side of MapSize divided by FogOfWarMapScale, using integer
        /// division. A pixel is black if any point, divided by the same scale, lies within 20
        /// pixels, otherwise clear. With MapSize 1024 and scale 4 the texture is 256 by 256, and
        /// index 300 maps to x = 44, y = 1. The cost is pixels times points.
        /// </summary>
        public Texture2D PointListToMapMask(List<Vector2> visitedPoints)
        {
            Texture2D maskTexture = new Texture2D(MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.MapSize / MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.FogOfWarMapScale, MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.MapSize / MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.FogOfWarMapScale);
            Color[] pixels = new Color[maskTexture.width * maskTexture.height];
            
            for(int i = 0; i < maskTexture.width * maskTexture.height; i++)
            {
                pixels[i] = Color.clear;
                foreach(Vector2 point in visitedPoints)
                {
                    int x = i % (MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.MapSize / MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.FogOfWarMapScale);
                    int y = i / (MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.MapSize / MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.FogOfWarMapScale);
                    if(Vector2.Distance( point / MBEvents.MonoBehaviourSingleton<Engine>.Instance.UISettings.FogOfWarMapScale, new Vector2(x, y)) < 20f)
                    {
                        pixels[i] = Color.black;
                        break;
                    }
                }
            }

            maskTexture.SetPixels(pixels);
            maskTexture.Apply();
            return maskTexture;
        }

        /// <summary>
        /// Looks up map info by the active scene's name. If that info names another scene, the
        /// other scene's info is also loaded, and GetMapData then prefers it.
        /// </summary>
        private void UpdateMapInformationData()
        {
            mapInfo = MBEvents.MonoBehaviourSingleton<Engine>.Instance.GetMapInformation(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            mapReferenceInfo = null;
            if(mapInfo == null)
            {
                Debug.Log("Map Information not found");
                return;
            }
            if(!string.IsNullOrEmpty(mapInfo.SceneToReferenceMapData))
            {
                string scene = mapInfo.SceneToReferenceMapData;
                mapReferenceInfo = MBEvents.MonoBehaviourSingleton<Engine>.Instance.GetMapInformation(scene);
            }
        }

        private void SetupIcons()
        {
            // Positions are only set when the map sits under a Canvas.
            if(GetComponentInParent<Canvas>() == null)
            {
                return;
            }
            
            if(mapInfo != null && !string.IsNullOrEmpty(mapInfo.SceneToReferenceMapData))
            {
                // In a scene that borrows another map, only the player icon is placed, at a
                // fraction of the map image size. For example, 0.5 and 0.25 on an 800 by 600 image
                // give (400, 150); other icons keep their spawn position.
                Vector2 referencePosition = new Vector2(mapInfo.referenceMapPositionX * MapImage.rectTransform.rect.width, mapInfo.referenceMapPositionY * MapImage.rectTransform.rect.height);
                PlayerIcon.SetPosition(referencePosition);
                return;
            }

            // Otherwise the player and every icon are projected onto the map rect through the map
            // camera.
            PlayerIcon.SetPosition(MapRect, mapCamera.cameraComponent);
            foreach(MapIcon icon in mapIcons)
            {
                icon.SetPosition(MapRect, mapCamera.cameraComponent);
            }
        }

        private Vector2 GetCursorPositionOnMap()
        {
            // Negated pan offset plus half the difference between the map size and the cursor
            // size.
            return (rootPosition * -1) + ((MapRect.sizeDelta / 2) - (Cursor.sizeDelta / 2));
        }

        /// <summary>
        /// Offsets the player icon from the map centre, scales by the current zoom and negates it,
        /// so the player lands at the centre. With a width of 1000, icon x 700 and scale 2, x
        /// becomes -(200 × 2) = -400.
        /// </summary>
        private void FocusMapToPlayer()
        {
            Vector2 nR = new Vector2((PlayerIcon.RectTransform.anchoredPosition.x - MapRect.rect.width / 2) * MapRect.localScale.x, (PlayerIcon.RectTransform.anchoredPosition.y - MapRect.rect.height / 2) * MapRect.localScale.y);
            nR *= -1;
            rootPosition = nR;
            MapRect.anchoredPosition = rootPosition;
        }

        /// <summary>
        /// Opens the book and the map, switches controller maps and raises the game-paused event,
        /// in that order.
        /// </summary>
        public override void GainFocus()
        {
            base.GainFocus();
            UIBook.Show();
            Show();
            SetControllerMaps();
            MBEvents.MonoBehaviourSingleton<Engine>.Instance.Event_GamePaused.Run();
        }
        public override void LoseFocus()
        {
            base.LoseFocus();
            UIBook.Hide();
            Hide();
            // Clearing the selection makes the next opening pick an icon afresh.
            currentSelectedMapIcon = null;
        }

        /// <summary>
        /// Needs InitializeMap to have set mapData and mapCamera. Each visited world position
        /// becomes a map camera viewport point scaled by the map rect size, and the fog mask is
        /// built from those points. Then view and zoom are refreshed, and icons are spawned,
        /// filtered, placed and centred in that order, because placing and hiding work on the list
        /// PopulateIcons fills.
        /// </summary>
        public override void Show()
        {
            base.Show();
            MapInformationData data = GetMapData();
            MapImage.texture = mapData.texture;
            mapTitle.text = MBEvents.MonoBehaviourSingleton<Engine>.Instance.CurrentSceneProperties.GetDisplayNameLocalized();
            List<Vector2> _points = new List<Vector2>();
            // With no save data the mask is built from an empty point list.
            if(data != null)
            foreach(Vector3 pos in data.visitedPositions)
            {
                Vector3 viewport = mapCamera.cameraComponent.WorldToViewportPoint(pos);
                viewport = new Vector2((viewport.x) * MapRect.rect.width, (viewport.y) * MapRect.rect.height);
                _points.Add(viewport);
            }
            createFogMask.CreateMask(_points.ToArray(), FogBrushRadius);
            // The warning appears when the sprite has no texture.
            NoDataFoundWarning.gameObject.SetActive(MapImage.texture == null);
            UpdateMapView();
            UpdateMapZoom();
            PopulateIcons();
            UpdateHiddenIcons();
            SetupIcons();
            FocusMapToPlayer();
            OverlayImage.color = Color.black;
            // The black overlay fades to clear after 0.2 seconds. SetUpdate(true) makes the tween
            // run on unscaled time.
            OverlayImage.DOColor(Color.clear, MapFadeInTime).SetDelay(0.2f).SetUpdate(true);
        }

        public override void Hide()
        {
            base.Hide();
            // Icons are destroyed and pan and zoom reset to zero and one, so the next Show starts
            // unzoomed and repopulates icons.
            DestroyMapIcons();
            rootPosition = Vector2.zero;
            MapRect.localScale = Vector2.one;
            MapRect.anchoredPosition = rootPosition;
        }

        /// <summary>
        /// Pointer press on the map starts a drag only while the map is the focused layer;
        /// ButtonEvent_CursorUp and Event_EndDrag end it.
        /// </summary>
        public void ButtonEvent_CursorDownOnMap()
        {
            if(!IsCurrentlyInFocus())
            {
                return;
            }
            dragging = true;
        }

        public void ButtonEvent_CursorUp()
        {
            if(!IsCurrentlyInFocus())
            {
                return;
            }
            dragging = false;
        }

        #region Events

        /// <summary>
        /// UIEvent_Cancel and UIEvent_Exit both close the map by returning focus to the game with a
        /// cancel sound and clearing the selection.
        /// </summary>
        private void UIEvent_Cancel()
        {
            if(!IsCurrentlyInFocus())
            {
                return;
            }
            WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject, false);
            MBEvents.MonoBehaviourSingleton<UIManager>.Instance.SetFocus(Focus.GAME);
            currentSelectedMapIcon = null;
        }

        private void UIEvent_Exit()
        {
            if(!IsCurrentlyInFocus())
            {
                return;
            }
            WytchAudio.PostEvent("Play_sfx_ui_cancel", gameObject, false);
            MBEvents.MonoBehaviourSingleton<UIManager>.Instance.SetFocus(Focus.GAME);
            currentSelectedMapIcon = null;
        }

        private void UIEvent_EndDrag()
        {
            if(!IsCurrentlyInFocus())
            {
                return;
            }
            dragging = false;
        }

        /// <summary>
        /// The speed-up flags change without a focus check, so a held key still counts when the map
        /// opens.
        /// </summary>
        private void UIEvent_MapSpeedUp_OnDown()
        {
            mapSpeedUp = true;
        }

        private void UIEvent_MapSpeedUp_OnUp()
        {
            mapSpeedUp = false;
        }

        /// <summary>
        /// The stored rate persists, so zooming continues every frame until another event changes
        /// it, limited by the zoom clamp.
        /// </summary>
        private void UIMapEvent_SendMapZoomData(float zoomAmount)
        {
            if(!IsCurrentlyInFocus())
            {
                return;
            }
            mapZoomValue = zoomAmount;
        }

        /// <summary>
        /// Records the current position at once, bypassing the fog timer, then refreshes icon
        /// visibility from the updated list.
        /// </summary>
        private void UIManagerEvent_OnEnterMap()
        {
            UpdateFogOfWar();
            UpdateHiddenIcons();
        }
        #endregion
    }
}
