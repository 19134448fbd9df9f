/*
 * Drives the in-game HUD layer. The first instance wires its own events and engine events to
 * handlers in Awake, then waits in Start for the engine to finish initializing before it
 * subscribes to crafting and recipe events and marks itself ready. Focus decides what is visible:
 * GainFocus restores controller maps, unpauses, reshows prompts and bars through RefreshShown and
 * flushes console messages queued while out of focus, while LoseFocus hides the prompts and pauses
 * the console. Book, map, journal, inventory and inspector requests pass gate events and the
 * cancelBookOpen flag before the UI manager takes focus. Remote control mode hides the normal
 * prompts and disables player input until it is turned off.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MBEvents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wytchwood.Extensions;
 
namespace Wytchwood
{

    public class UIGame : UILayer
    {
        /// <summary>
        /// Set only by the first UIGame to run Awake; the static console helpers reach the layer
        /// through it.
        /// </summary>
        public static UIGame Instance { get; private set; }
        
        [HideInInspector]
        public bool IsPlayingNewQuestAnimation = false;
        

        #region Views
        public ItemBar ItemBar;
        public TextMeshProUGUI ClosedBetaDisplay;
        #endregion


        #region Prompts
        [Header("Prompts")]
        public RectTransform GrimoirePrompt;
        public RectTransform GrimoireIcon;
        
        /// <summary>
        /// Badge on the grimoire prompt. RefreshShown shows it when any discovered recipe has not
        /// been viewed yet, and learning a new recipe shows it too.
        /// </summary>
        public NotificationPing GrimoireNotification;
        public RectTransform InventoryPrompt;
        public RectTransform InventoryIcon;
        public RectTransform InspectorPrompt;
        #endregion


        #region Tasks & Timers
        /// <summary>
        /// Tracks the current objective; its canvas group alpha is zeroed while paused, and it is
        /// fully reset on quitting to the main menu.
        /// </summary>
        [Space] public QuestInfoUpdateV2 questInfoUpdate;

        /// <summary>
        /// Shown in place of the normal prompts while the player is remote controlling.
        /// </summary>
        public GameObject puppetRecallPrompt;
        #endregion

        #region Day Timer
        public DayTimer DayTimer;
        public RectTransform DayTracker;
        public Image MoonPhaseImage;
        #endregion

        #region Other Components
        public GameConsole GameConsole;
        public HealthBar HealthBar;
        public RectTransform QuestInfo;

        /// <summary>
        /// Captured in Start from QuestInfo's anchored position once the engine is ready.
        /// </summary>
        Vector2 QuestInfoPos;
        #endregion

        #region Templates
        /// <summary>
        /// Cloned under QuestInfo by QuestAdded, which fills in the clone's Status and Title texts.
        /// </summary>
        public QuestUpdate QuestUpdateTemplate;
        public NPCBarks NPCBarks;
        /// <summary>
        /// Cloned once per item pickup animation and destroyed when its tween sequence completes.
        /// </summary>
        public GameObject GainedItemTemplate;

        public ItemNotificationDisplay itemNotificationDisplay;
        #endregion
        
        /// <summary>
        /// When true, every crafting, inventory, map, journal and book open request is ignored,
        /// even if the gate events allow it.
        /// </summary>
        public bool cancelBookOpen;

		
        #region Moon Sprites
        public Sprite MoonPhaseSprite_New;
        public Sprite MoonPhaseSprite_Wax_C;
        public Sprite MoonPhaseSprite_Wax_H;
        public Sprite MoonPhaseSprite_Wax_G;
        public Sprite MoonPhaseSprite_Full;
        public Sprite MoonPhaseSprite_Wane_C;
        public Sprite MoonPhaseSprite_Wane_H;
        public Sprite MoonPhaseSprite_Wane_G;
        #endregion
        
        
        #region Sidequests

        public WytchQuestObjective Obj_VisitForest;
        /// <summary>
        /// Whether this objective is completed decides if RefreshShown turns on the inspector and
        /// inventory prompts.
        /// </summary>
        public WytchQuestObjective Obj_FindGoat;
        #endregion

        [HideInInspector]
        public bool isSpellBookHighlighted = false;
        Sequence spellBookTweener;

        private bool runPreDayAfterFade;

        #region Events
        /// <summary>
        /// Input and gameplay events that Awake connects to the handlers below; callers fire them
        /// with Run.
        /// </summary>
        public MBEvent Event_OpenNewCrafting { get; } = new MBEvent();
        public MBEvent Event_OpenInventory { get; } = new MBEvent();
        public MBEvent Event_OpenMap { get; } = new MBEvent();
        public MBEvent Event_OpenJournal { get; } = new MBEvent();
        public MBEvent<int> Event_SelectItem { get; } = new MBEvent<int>();
        public MBEvent Event_ToggleInspection { get; } = new MBEvent();

        public MBEvent Event_PlayerInventoryUpdated { get; } = new MBEvent();

        public MBEvent<int> Event_PlayerHealthUpdated { get; } = new MBEvent<int>();
        public MBEvent<int> Event_PlayerHealthDamaged { get; } = new MBEvent<int>();
        public MBEvent<int> Event_PlayerHealthAdded { get; } = new MBEvent<int>();

        public MBEvent<BarkEntry, GameObject, bool> Event_AddBark { get; } = new MBEvent<BarkEntry, GameObject, bool>();

        public MBEvent Event_OpenPauseMenu { get; } = new MBEvent();
        public MBEvent Event_OpenBook { get; } = new MBEvent();

        public MBEvent<InventoryItem, System.Action, InventorySlot> Event_ItemPickupAnimation { get; } =
            new MBEvent<InventoryItem, System.Action, InventorySlot>();

        public MBEvent Event_FadeIn { get; } = new MBEvent();

        public MBEvent Event_SceneReady { get; } = new MBEvent();
        
        public MBEvent Event_LoadingScreenFadeComplete { get; } = new MBEvent();

        /// <summary>
        /// Gate events constructed with true; RefreshShown and the open handlers query them with
        /// Run() before showing parts of the HUD or changing focus.
        /// </summary>
        public MBEventReturn<bool> Event_CanShowSpellBook { get; } = new MBEventReturn<bool>(true);
        public MBEventReturn<bool> Event_CanShowInspectorIndicator { get; } = new MBEventReturn<bool>(true);
        public MBEventReturn<bool> Event_CanShowBook { get; } = new MBEventReturn<bool>(true);
        public MBEventReturn<bool> Event_CanShowItemBar { get; } = new MBEventReturn<bool>(true);
        public MBEventReturn<bool> Event_CanShowHealthBar { get; } = new MBEventReturn<bool>(true);
        public MBEventReturn<bool> Event_CanInspect { get; } = new MBEventReturn<bool>(true);
        #endregion

        /// <summary>
        /// False from Awake until Start sees the engine initialized, and false again from the start
        /// of a fade-in until the loading screen begins fading out.
        /// </summary>
        public bool IsReady { get; private set; }
        /// <summary>
        /// True for half a second after each GainFocus, raised and lowered by
        /// BlockInteractionDelay.
        /// </summary>
        public bool BlockInteractionDuringTransition { get; private set; }

        #region Console Messages

        /// <summary>
        /// Holds messages added through AddConsoleMessage until the layer has focus;
        /// AddAllMessagesInQueue forwards them in order and then empties it.
        /// </summary>
        private List<ConsoleMessage> consoleQueue = new List<ConsoleMessage>();

        public class ConsoleMessage
        {
            public string message;
            public ConsoleMessageType messageType;
            public ConsoleMessageTime messageTime;
        }

        #endregion

        /// <summary>
        /// IsReady is cleared before base.Awake runs. Only the first instance becomes Instance and
        /// registers listeners; a later UIGame still runs base.Awake but subscribes to nothing, so
        /// these events never reach its handlers.
        /// </summary>
        protected override void Awake()
        {
            IsReady = false;

            base.Awake();
            if (Instance == null)
            {
                Instance = this;
                Event_OpenNewCrafting.AddListener(UIEvent_Crafting);
                Event_OpenInventory.AddListener(UIEvent_Inventory);
                Event_OpenMap.AddListener(UIEvent_Map);
                Event_OpenJournal.AddListener(UIEvent_Journal);
                Event_SelectItem.AddListener(UIEvent_SelectItem);
                Event_OpenPauseMenu.AddListener(UIGameEvent_OpenPauseMenu);
                Event_ToggleInspection.AddListener(UIGameEvent_ToggleInspection);

                Event_PlayerHealthUpdated.AddListener(UIGameEvent_PlayerHealthUpdated);
                Event_PlayerHealthDamaged.AddListener(UIGameEvent_PlayerHealthDamaged);
                Event_PlayerHealthAdded.AddListener(UIGameEvent_PlayerHealthAdded);

                Event_AddBark.AddListener(UIGameEvent_AddBark);
                Event_ItemPickupAnimation.AddListener(UIGameEvent_ItemPickupAnimation);

                Event_FadeIn.AddListener(UIGameEvent_FadeIn);

                // These calls go through the UI manager and engine singletons, so both must
                // already exist when this Awake runs or it throws.
                UIManager.Instance.Event_InputMenuBook.AddListener(UIEvent_MenuBook);
                
                Engine.Instance.Event_GamePaused.AddListener(UIEvent_GamePaused);
                Engine.Instance.Event_GameUnpaused.AddListener(UIEvent_GameUnpaused);
                
                Engine.Instance.Event_QuitToMainMenu.AddListener(UIEvent_QuitToMainMenu);
                
                Engine.Instance.Event_DayStarted.AddListener(WorldEvent_DayStarted);
            }
        }


        /// <summary>
        /// Runs as a coroutine, polling every 0.01 seconds of scaled time until the engine reports
        /// it is initialized, so the subscriptions below happen only after that.
        /// </summary>
        private IEnumerator Start()
        {
            while (!Engine.Instance.IsInitialized)
            {
                yield return new WaitForSeconds(0.01f);
            }
            UICraftingNew.Event_CraftingMenuOpened.AddListener(Event_CraftingMenuOpened);
            Player.Instance.Event_NewRecipeLearned.AddListener(Event_SpellLearned);
            
            QuestInfoPos = QuestInfo.anchoredPosition;
            
            // Set only after the subscriptions and the position capture, so anything waiting on
            // IsReady sees both done.
            IsReady = true;

            // In closed beta mode the build's code is appended to a fixed label and shown.
            if (WytchBuildSettings.Instance.ClosedBetaMode)
            {
                var code = WytchBuildSettings.Instance.ClosedBetaModeCode;
                
                ClosedBetaDisplay.gameObject.SetActive(true);
                
                ClosedBetaDisplay.text = "CLOSED Beta: " + code;
            }
        }

        #region State

        /// <summary>
        /// RefreshShown runs after base.Show so the prompts reflect the current focus, then the
        /// item bar is rebuilt from the player's inventory.
        /// </summary>
        public override void Show()
        {
            base.Show();
            RefreshShown();
            ItemBar.SetFromInventory(PlayerCharacter.Instance.Inventory);
        }


        /// <summary>
        /// Later assignments win: the health bar is switched on first and then set again from
        /// Event_CanShowHealthBar, so a false gate still hides it.
        /// </summary>
        public void RefreshShown()
        {
            HealthBar.gameObject.SetActive(true);

                // The grimoire prompt and badge change only while the layer has focus. The badge
                // is reset first, then shown on the first discovered recipe missing from
                // ViewedRecipes, and the loop stops there; an empty DiscoveredRecipes leaves the
                // badge at its default.
                if (IsCurrentlyInFocus())
                {
                    var isActive = Event_CanShowSpellBook.Run() && !IsPlayerRemoteControlling;
                    GrimoirePrompt.gameObject.SetActive(isActive);
                    GrimoireNotification.ReturnToDefault();
                    foreach (var VARIABLE in PlayerCharacter.Instance.DiscoveredRecipes)
                    {
                        if (!PlayerCharacter.Instance.ViewedRecipes.Contains(VARIABLE))
                        {
                            GrimoireNotification.Show();
                            break;
                        }
                    }
                }

                // The item bar is shown only when the player is not remote controlling and
                // Event_CanShowItemBar returns true.
                if (!IsPlayerRemoteControlling)
                {


      

                        ItemBar.gameObject.SetActive(Event_CanShowItemBar.Run());


                }
                else
                {
                    ItemBar.gameObject.SetActive(false);
                }

                HealthBar.gameObject.SetActive(Event_CanShowHealthBar.Run());


                // Outside remote control, the inspector and inventory prompts stay hidden until
                // Obj_FindGoat is completed; during remote control they are left as they are.
                if (!IsPlayerRemoteControlling)
                {
            InspectorPrompt.gameObject.SetActive(Obj_FindGoat.GameSet_Completed);
            InventoryPrompt.gameObject.SetActive(Obj_FindGoat.GameSet_Completed);
                }
                // Remote control also disables player input here, as EnableRemoteControl does, so
                // a refresh during remote control keeps input off.
                if (IsPlayerRemoteControlling)
                {
                    Player.Instance.PlayerInput.enabled = false;
                    puppetRecallPrompt.SetActive(true);
                }
                else
                {
                    puppetRecallPrompt.SetActive(false);
                }
        }

        /// <summary>
        /// Beyond base.Hide, only the health and item bars are turned off here; LoseFocus handles
        /// the prompts.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            HealthBar.gameObject.SetActive(false);
            ItemBar.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Set and cleared only by EnableRemoteControl and DisableRemoteControl, and read by
        /// RefreshShown.
        /// </summary>
        private bool IsPlayerRemoteControlling;
        
        /// <summary>
        /// Hides every normal prompt and the item bar, shows the recall prompt and disables player
        /// input, regardless of focus.
        /// </summary>
        public void EnableRemoteControl()
        {
            IsPlayerRemoteControlling = true;
            GrimoirePrompt.gameObject.SetActive(false);
            ItemBar.gameObject.SetActive(false);
            InspectorPrompt.gameObject.SetActive(false);
            InventoryPrompt.gameObject.SetActive(false);
            puppetRecallPrompt.SetActive(true);

            Player.Instance.PlayerInput.enabled = false;
        }

        /// <summary>
        /// Raises BlockInteractionDuringTransition for 0.5 seconds. WaitForSeconds uses scaled
        /// time, so with a time scale of zero the flag stays raised until time resumes.
        /// </summary>
        public IEnumerator BlockInteractionDelay()
        {
            BlockInteractionDuringTransition = true;
            yield return new WaitForSeconds(0.5f);
            BlockInteractionDuringTransition = false;
        }

        /// <summary>
        /// Turns the prompts and item bar on directly, without the gate events or the Obj_FindGoat
        /// check that RefreshShown applies; a later RefreshShown brings them back in line with
        /// those rules.
        /// </summary>
        public void DisableRemoteControl()
        {
            IsPlayerRemoteControlling = false;
            GrimoirePrompt.gameObject.SetActive(true);
            ItemBar.gameObject.SetActive(true);
            InspectorPrompt.gameObject.SetActive(true);
            InventoryPrompt.gameObject.SetActive(true);
            puppetRecallPrompt.SetActive(false);

            Player.Instance.PlayerInput.enabled = true;
        }
        
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Order matters. Controller maps are set first, then Event_GameUnpaused restores the quest
        /// and item-notification alpha. Show refreshes the prompts now that focus is held, and
        /// queued console messages are flushed only after the console has resumed.
        /// </summary>
        public override void GainFocus()
        {
            base.GainFocus();
            SetControllerMaps();
            Engine.Instance.Event_GameUnpaused.Run();
            Show();
            ItemBar.GainFocus();
            GameConsole.Resume();
            AddAllMessagesInQueue();
            
            Engine.Instance.CheckOpenObjectiveItems();
            
            // The coroutine is started by method name, so renaming BlockInteractionDelay breaks
            // this call at run time without a compile error.
            StartCoroutine("BlockInteractionDelay");
        }

        /// <summary>
        /// Prompts are hidden here, but the item and health bars stay visible; only Hide turns
        /// those off.
        /// </summary>
        public override void LoseFocus()
        {
            base.LoseFocus();
            GrimoirePrompt.gameObject.SetActive(false);
            InspectorPrompt.gameObject.SetActive(false);
            InventoryPrompt.gameObject.SetActive(false);
            ItemBar.LoseFocus();
            GameConsole.Pause();
        }

        public override void SetControllerMaps()
        {
            // Selects the default and select controller maps whenever this layer gains focus.
            Engine.Instance.SetControllerMap(ControllerMap.Default, ControllerMap.Select);
        }

        #endregion

        #region Day Timer
        /// <summary>
        /// Slides the day tracker to world x 0 over 0.8 seconds with an overshoot ease, then after
        /// 4 seconds moves it to x -300. Both tweens and the delay ignore time scale, so the
        /// animation plays while paused.
        /// </summary>
        void ShowDayTracker()
        {
            DayTracker.DOMoveX(0, 0.8f, false).SetEase(Ease.OutBack).SetUpdate(true);
            DOVirtual.DelayedCall(4f, () =>
            {
                DayTracker.DOMoveX(-300, 0.8f, false).SetUpdate(true);
            }, true);
        }
        #endregion

        #region UI Events
        /// <summary>
        /// Skipped when the inventory prompt is not active in the hierarchy. Otherwise the icon
        /// jumps to scale 1.2 and offset (-10, -10), then scale and position tween back together to
        /// 1 and zero over 0.2 seconds.
        /// </summary>
        public void PopInventoryIcon()
        {
            if (!InventoryPrompt.gameObject.activeInHierarchy)
            {
                return;
            }

            InventoryIcon.localScale = Vector2.one * 1.2f;
            InventoryIcon.anchoredPosition = (new Vector2(-1,-1)) * 10f;
            Sequence sequence = DOTween.Sequence();
            sequence.Append(InventoryIcon.DOAnchorPos(Vector2.zero, 0.2f, false));
            sequence.Join(InventoryIcon.DOScale(Vector2.one, 0.2f));
            sequence.Play();
        }
        
        /// <summary>
        /// Passes the number to the item bar singleton as the selection index, then moves its
        /// indicator with false.
        /// </summary>
        private void UIEvent_SelectItem(int num)
        {
            Wytchwood.ItemBar.Instance.SetSelectionIndex(num);
            Wytchwood.ItemBar.Instance.MoveIndicator(false);
        }

        /// <summary>
        /// Crafting is gated by Event_CanShowSpellBook rather than Event_CanShowBook. None of these
        /// four tab handlers checks focus, unlike UIEvent_MenuBook.
        /// </summary>
        public void UIEvent_Crafting()
        {
            if (!Event_CanShowSpellBook.Run())
            {
                return;
            }
            
            if (cancelBookOpen)
            {
                return;
            }
            // Focus is handed to the UI manager before the tab is selected.
            UIManager.Instance.SetFocus(Focus.NEWCRAFTING);
            UIBook.Instance.SelectTab(UIBook.Tab.Crafting);
        }

        public void UIEvent_Inventory()
        {
            if (!Event_CanShowBook.Run())
            {
                return;
            }
            
            if (cancelBookOpen)
            {
                return;
            }
            UIManager.Instance.SetFocus(Focus.SACK);
            UIBook.Instance.SelectTab(UIBook.Tab.Inventory);
        }

        void UIEvent_Map()
        {
            if (!Event_CanShowBook.Run())
            {
                return;
            }
            
            if (cancelBookOpen)
            {
                return;
            }
            UIManager.Instance.SetFocus(Focus.MAP);
            UIBook.Instance.SelectTab(UIBook.Tab.Map);
        }

        void UIEvent_Journal()
        {
            if (!Event_CanShowBook.Run())
            {
                return;
            }
            
            if (cancelBookOpen)
            {
                return;
            }
            UIManager.Instance.SetFocus(Focus.JOURNAL);
            UIBook.Instance.SelectTab(UIBook.Tab.Journal);
        }

        /// <summary>
        /// Ignored unless this layer has focus, so a pause request while another layer is active
        /// does nothing.
        /// </summary>
        void UIGameEvent_OpenPauseMenu()
        {
            if (!IsCurrentlyInFocus())
            {
                return;
            }
            UIManager.Instance.SetFocus(Focus.MENU);
        }

        /// <summary>
        /// Opens the book without choosing a tab, and only when this layer has focus,
        /// Event_CanShowBook returns true and cancelBookOpen is false.
        /// </summary>
        void UIEvent_MenuBook()
        {
            if (!IsCurrentlyInFocus())
            {
                return;
            }
            
            if (!Event_CanShowBook.Run())
            {
                return;
            }
            
            if (cancelBookOpen)
            {
                return;
            }
            UIManager.Instance.SetFocus(Focus.BOOK);
        }

        /// <summary>
        /// Needs focus and a true Event_CanInspect; it only switches focus to the inspector.
        /// </summary>
        public void UIGameEvent_ToggleInspection()
        {
            if (!IsCurrentlyInFocus())
            {
                return;
            }
            
            if (!Event_CanInspect.Run())
            {
                return;
            }
            UIManager.Instance.SetFocus(Focus.INSPECTOR);
        }
        #endregion

        #region Console

        /// <summary>
        /// Only builds the message object; nothing is queued or displayed here.
        /// </summary>
        public ConsoleMessage CreateConsoleMessage(string message, ConsoleMessageType messageType = ConsoleMessageType.Default, ConsoleMessageTime messageTime = ConsoleMessageTime.Default)
		{
			var newMsg = new ConsoleMessage()
			{
				message = message,
				messageType = messageType,
				messageTime = messageTime,
			};
			
			return newMsg;
		}

        /// <summary>
        /// Forwards each queued message to Instance's console in insertion order, then clears the
        /// queue. It does not check focus itself.
        /// </summary>
        void AddAllMessagesInQueue()
        {
            foreach (var VARIABLE in consoleQueue)
            {
                Instance.GameConsole.AddConsoleMessage(VARIABLE.message, VARIABLE.messageType, VARIABLE.messageTime);
            }
            
            consoleQueue.Clear();
        }
        
        /// <summary>
        /// The key is translated under the Console term category, then the untranslated suffix is
        /// appended. For example, a key translated to "Found" with add " x3" gives "Found x3".
        /// Every message is queued and flushed at once only when the layer has focus; otherwise it
        /// waits for GainFocus.
        /// </summary>
        public static void AddConsoleMessage(string toLocalize, string add = "")
		{
			toLocalize = WytchLocalize.TranslateAndAddToTerms(toLocalize, "Console");
            var message = toLocalize = toLocalize + add;
			var msg = Instance.CreateConsoleMessage(message);
			Instance.consoleQueue.Add(msg);
			if (Instance.IsCurrentlyInFocus())
			{
				Instance.AddAllMessagesInQueue();
			}
		}

        /// <summary>
        /// Bypasses the queue: the translated message goes straight to the console with infinite
        /// display time, even without focus, and the created object is returned to the caller.
        /// </summary>
        public static GameObject AddConsoleMessageGetObj(string message,
            ConsoleMessageType messageType = ConsoleMessageType.Default)
        {
            message = WytchLocalize.TranslateAndAddToTerms(message, "Console");
            return Instance.GameConsole.AddConsoleMessage(message, messageType, ConsoleMessageTime.Infinite);
        }
        #endregion


        #region Engine Events

        /// <summary>
        /// The three health handlers pass the value straight to the health bar, which decides how
        /// an update, damage or gain is shown.
        /// </summary>
        private void UIGameEvent_PlayerHealthUpdated(int health)
        {
            HealthBar.UpdateView(health);
        }

        private void UIGameEvent_PlayerHealthDamaged(int health)
        {
            HealthBar.HealthDamaged(health);
        }

        private void UIGameEvent_PlayerHealthAdded(int health)
        {
            HealthBar.HealthAdded(health);
        }

        /// <summary>
        /// Refreshes the tracker from the engine's current objective.
        /// </summary>
        public void UpdateObjectiveUI(bool newQuest = false)
        {
            questInfoUpdate.InitializeCurrentTrackedObjective(Engine.Instance.CurrentObjective);
        }

        /// <summary>
        /// Active children that carry a QuestUpdate are destroyed first; inactive ones, such as a
        /// template kept under QuestInfo, survive. Unity defers Destroy to the end of the frame, so
        /// destroying them while iterating the transform does not skip children.
        /// </summary>
        public void QuestAdded(WytchQuest quest)
        {
            foreach (Transform VARIABLE in QuestInfo.transform)
            {
                if (VARIABLE.gameObject.activeInHierarchy)
                {
                    if (VARIABLE.GetComponent<QuestUpdate>())
                    {
                        Destroy(VARIABLE.gameObject);
                    }
                }
            }
            
            // The clone takes the template's active state, so it is activated explicitly after its
            // texts are set and it is moved to the last sibling.
            var questInfo = Instantiate(QuestUpdateTemplate.gameObject, QuestInfo.transform);

            var currentObjective = questInfo.GetComponent<QuestUpdate>();
            currentObjective.Status.text = "Quest Added";
            currentObjective.Title.text = quest.GetDisplayName();
            questInfo.transform.SetAsLastSibling();
            questInfo.SetActive(true);
        }

        private void UIGameEvent_AddBark(BarkEntry barkEntry, GameObject barker, bool interruptCurrentBark)
        {
            NPCBarks.AddBark(barkEntry, barker, interruptCurrentBark);
        }

        /// <summary>
        /// Spawns the item sprite at the player's screen position and tweens it to the player's
        /// light controller. It then tweens it to the slot or the inventory icon the item lands in,
        /// and finally destroys it and pops the inventory icon.
        /// </summary>
        private void UIGameEvent_ItemPickupAnimation(InventoryItem item, System.Action animationCallback, InventorySlot slot)
        {
            var itemSprite = item.Sprite;

            var gainedItemGraphic = Instantiate(GainedItemTemplate);

            var canvas = GetComponentInParent<Canvas>();

            gainedItemGraphic.transform.SetParent(transform);
            gainedItemGraphic.transform.localScale = Vector3.one;
            var gainedItemRect = gainedItemGraphic.GetComponent<RectTransform>();
            // Screen coordinates are divided by the canvas scale factor to get canvas units; for
            // example, a screen point (960, 540) with a scale factor of 2 becomes (480, 270).
            gainedItemRect.anchoredPosition = (MonoBehaviourSingleton<WytchCamera>.Instance.CameraComponent.WorldToScreenPoint(Player.Instance.transform.position) *
                                               (1f / canvas.scaleFactor));
            
            var gainedItemImage = gainedItemGraphic.GetComponentInChildren<Image>();
            gainedItemImage.sprite = itemSprite != null ? itemSprite : null;
            // With no sprite, the image is made fully transparent.
            gainedItemImage.color = itemSprite != null ? Color.white : Color.clear;
            gainedItemImage.rectTransform.FitImageWithinParent(gainedItemImage.sprite, gainedItemRect);
            gainedItemGraphic.SetActive(true);

            var atHandPos = (MonoBehaviourSingleton<WytchCamera>.Instance.CameraComponent.WorldToScreenPoint(Player.Instance.lightController.transform.position) *
                             (1f / canvas.scaleFactor));
            
            Vector2 markerPos;
            // Ingredients, and any item when every inventory slot is taken, fly to the inventory
            // icon. Other items fly to their item bar slot, looked up by slot index, and fall back
            // to the icon when no slot is given.
            if (item.IsIngredient || InventoryManager.Instance.AreAllSlotsInInventoryTaken(PlayerCharacter.Instance.Inventory))
            {
                // markerPos holds a world position, which the DOMove below expects, unlike the
                // anchored-position tween to the hand.
                markerPos = InventoryIcon.position;
            }
            else if (slot != null)
            {
                markerPos = ItemBar.Instance.SlotRectTransforms[slot.Index].transform.position;
            }
            else
            {
                markerPos = InventoryIcon.position;
            }

            // The sequence ignores time scale, so it plays while paused; when it completes, the
            // graphic is destroyed and the icon pops.
            var sequence = DOTween.Sequence().SetUpdate(true).OnComplete(delegate
            {
                Destroy(gainedItemGraphic);
                PopInventoryIcon();
            });
           
            // The callback runs synchronously before any tween starts, not when the animation
            // ends.
            animationCallback.Invoke();

            // The whole flight takes 0.6 seconds: 0.2 to the hand, where the item-get effect
            // fires, a 0.2 pause, then 0.2 to the marker.
            var atHandTween = gainedItemRect.DOAnchorPos(atHandPos, 0.2f)
                .SetEase(Ease.OutQuad)
                .OnComplete(Player.Instance.Event_ItemGetPFX.Run);
            
            sequence.Append(atHandTween);
          
            sequence.AppendInterval(0.2f);
            
            sequence.Append(gainedItemRect
                .DOMove(markerPos, 0.2f)
                .SetEase(Ease.InQuad));
            
            sequence.Play();

        }

        /// <summary>
        /// IsReady drops for the length of the fade. The loading screen is activated before fading
        /// out, and LongFadeInEnabled selects the longer variant.
        /// </summary>
        private void UIGameEvent_FadeIn()
        {
            IsReady = false;
            
        UIManager.Instance.LoadingScreen.gameObject.SetActive(true);

            var longer = Engine.Instance.LongFadeInEnabled;
            UIManager.Instance.LoadingScreen.FadeOutLoadingScreen(OnFadeOutStart, OnFadeOutEnd, longer);
        }

        /// <summary>
        /// Runs when the fade-out begins, so Event_SceneReady fires while the loading screen is
        /// still partly visible; Event_LoadingScreenFadeComplete comes later, from OnFadeOutEnd.
        /// </summary>
        void OnFadeOutStart()
        {
            IsReady = true;
            Event_SceneReady.Run();
        }
        
        void OnFadeOutEnd()
        {

            Event_LoadingScreenFadeComplete.Run();
        }
        
        #endregion
        
        #region Custom Events

        /// <summary>
        /// Every newly learned recipe shows the grimoire badge, whether or not the layer has focus.
        /// </summary>
        void Event_SpellLearned()
        {
            GrimoireNotification.Show();
        }
        
        void Event_CraftingMenuOpened()
        {
        }
        
        void WorldEvent_DayStarted()
        {
        }
        #endregion


        /// <summary>
        /// Pausing hides the quest tracker and item notifications by alpha only, leaving them
        /// active so their state survives; GainFocus restores them through Event_GameUnpaused.
        /// </summary>
        private void UIEvent_GamePaused()
        {
            questInfoUpdate.mainCanvasGroup.alpha = 0f;
            itemNotificationDisplay.canvasGroup.alpha = 0f;
        }
        private void UIEvent_GameUnpaused()
        {
            questInfoUpdate.mainCanvasGroup.alpha = 1f;
            itemNotificationDisplay.canvasGroup.alpha = 1f;
        }
        
        /// <summary>
        /// Both displays are fully reset so their contents are cleared when leaving to the main
        /// menu.
        /// </summary>
        private void UIEvent_QuitToMainMenu()
        {
            questInfoUpdate.FullReset();
            itemNotificationDisplay.FullReset();
        }
    }
}
