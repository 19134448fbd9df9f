/*
 * Runs the player-controlled character. The first instance to wake becomes the singleton: it
 * caches its inventories, subscribes to day-start and scene-change events and registers console
 * cheat fields. Each frame, UpdateMovement turns stick input, or a nav-mesh path to a clicked
 * target, into eased velocity, and fires a queued use or interact when the target is reached. The
 * Start* methods only set an animation action, store its properties and stall movement; the actual
 * throw, cast, pickup or interaction happens later in HandleSpineEvent, when the matching Spine
 * event fires and reads those stored properties. Lethal damage runs StartDie, which arms
 * deathSceneChangeAt; Update then ends the day and moves to the witch house, and the scene-change
 * handler revives the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MBEvents;
using Spine;
using UnityEngine;
using Wytchwood.Extensions;

namespace Wytchwood
{
    public class PlayerCharacter : Character
    {
        /// <summary>
        /// Raised at the end of OnItemPickedUp with the engine's registered instance of the item,
        /// not the object that was picked up.
        /// </summary>
        public MBEvent<InventoryItem> Event_PlayerPickedUpItem { get; }= new MBEvent<InventoryItem>();
        /// <summary>
        /// Assigned only in Awake, and only when still empty, so a second PlayerCharacter keeps the
        /// first as Instance and skips all of Awake's setup.
        /// </summary>
        public static PlayerCharacter Instance { get; private set; }

        /// <summary>
        /// The cheat flags are static, so every instance shares them. They are toggled by name
        /// through the console fields registered in Awake.
        /// </summary>
        private static bool cheatWalkSpeedOn;
        private static bool cheatNoClip;
        private static bool cheatGodMode;

        private Player player;
        private bool isDead;
        private Health health;
        public Health Health { get { return health; } }

        /// <summary>
        /// Zero means no death transition is pending. StartDie sets it to five seconds ahead, and
        /// Update fires the scene change once that time passes, then sets it back to zero so it
        /// fires only once.
        /// </summary>
        private float deathSceneChangeAt;

        public Vector3 CurrentMoveDir { get; set; }

        /// <summary>
        /// True during the witch-house wake-up. While set, Update keeps input disabled and holds
        /// the wake-up orientation. Only InititializePlayerFromWakeup clears it.
        /// </summary>
        private bool skipUpdate;

        public bool SkipUpdate { get { return skipUpdate; } }

        protected HiddenPlayerInventory hiddenPlayerInventory;
        protected QuestItemInventory questItemInventory;
        protected PlayerToolInventory playerToolInventory;
        /// <summary>
        /// Filled by Awake in the order hidden, tool, quest, then the base Character inventory.
        /// </summary>
        public Inventory[] playerInventories;

        List<CraftingSlotResult> ingredientSlotResults = new List<CraftingSlotResult>(20);
        List<CraftingSlotResult> edibleSlotResults = new List<CraftingSlotResult>(20);

        public HiddenPlayerInventory HiddenPlayerInventory { get { return hiddenPlayerInventory; } }
        public PlayerToolInventory PlayerToolInventory { get { return playerToolInventory; } }
        public QuestItemInventory QuestItemInventory { get { return questItemInventory; } }

        /// <summary>
        /// Written only by the free-movement branch of UpdateMovement while the nav agent is
        /// enabled. ValidateIdleFlag reads it to decide whether the Idle flag component is present.
        /// </summary>
        public Vector3 movementVelocity;

        public bool IsDead { get { return isDead; } }

        /// <summary>
        /// Never created here. It must be assigned through DiscoveredRecipes before any recipe
        /// event arrives, because PlayerEvent_AddRecipe calls Contains and Add on it.
        /// </summary>
        List<string> discoveredRecipes;
        public List<string> DiscoveredRecipes { get { return discoveredRecipes; } set { discoveredRecipes = value; } }

        List<string> viewedRecipes;
        public List<string> ViewedRecipes { get { return viewedRecipes; } set { viewedRecipes = value; } }

        List<string> discoveredEntities;

        public List<string> DiscoveredEntities { get { return discoveredEntities; } set { discoveredEntities = value; } }

        public List<string> AddedQuests { get; set; }
        

        /// <summary>
        /// base.Awake runs first so the inherited components, such as NavMeshAgent and Inventory,
        /// are available to the setup below.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (Instance == null)
            {
                Instance = this;
                player = transform.GetComponent<Player>();
                health = transform.GetComponent<Health>();
                hiddenPlayerInventory = GetComponent<HiddenPlayerInventory>();
                playerToolInventory = GetComponent<PlayerToolInventory>();
                questItemInventory = GetComponent<QuestItemInventory>();
                playerInventories = new Inventory[]{ HiddenPlayerInventory, PlayerToolInventory, QuestItemInventory, Inventory };

                // A disabled agent is switched on 0.05 s later through a DOTween delayed call, not
                // in this frame.
                if (NavMeshAgent != null && NavMeshAgent.enabled == false)
                    DG.Tweening.DOVirtual.DelayedCall(0.05f, () => { EnableNavMeshAgent(); });


                Engine.Instance.Event_PreDayStarted.AddListener(WorldEvent_PreDayStarted);
                Engine.Instance.Event_ChangeScenes.AddListener(WorldEvent_OnSceneChangeEnd);

                // Only cheatNoClip gets a change callback, because it is the only cheat whose
                // effect is pushed onto a component; the other two are read each time they are
                // needed.
                MBConsole.AddCommandField(this, "cheatWalkSpeedOn");
                MBConsole.AddCommandField(this, "cheatNoClip", noClipChanged);
                MBConsole.AddCommandField(this, "cheatGodMode");
            }
        }

        void noClipChanged()
        {
            // With the agent off, UpdateMovement falls back to moving the transform directly, so
            // nav-mesh bounds no longer apply.
            NavMeshAgent.enabled = !cheatNoClip;
        }

        /// <summary>
        /// Waits for the base Start coroutine before subscribing to recipe events. The static
        /// no-clip flag may already be on from an earlier instance, so it is applied again here.
        /// </summary>
        protected override IEnumerator Start()
        {
            yield return base.Start();

            Player.Instance.Event_AddRecipe.AddListener(PlayerEvent_AddRecipe);

            if (cheatNoClip)
            {
                NavMeshAgent.enabled = false;
            }
        }

        /// <summary>
        /// The first argument picks the foot (0 for left, 1 for right, matching HandleSpineEvent's
        /// "left" test). The second is the orientation index, in the same order as
        /// SetOrientationBones: indices 4 and 5 reuse the half-back and half-front bones of 2 and
        /// 1.
        /// </summary>
        protected override void SetupAnimations()
        {
            base.SetupAnimations();

            AnimationController.AddNoMixingAnimation("attack");
            AnimationController.AddNoMixingAnimation("flinch");

            AnimationController.SetFootstepBone(0, 0, "front_foot01");
            AnimationController.SetFootstepBone(1, 0, "front_foot02");

            AnimationController.SetFootstepBone(0, 1, "halffront_foot01");
            AnimationController.SetFootstepBone(1, 1, "halffront_foot02");

            AnimationController.SetFootstepBone(0, 2, "halfback_foot01");
            AnimationController.SetFootstepBone(1, 2, "halfback_foot02");

            AnimationController.SetFootstepBone(0, 3, "back_foot01");
            AnimationController.SetFootstepBone(1, 3, "back_foot1");

            AnimationController.SetFootstepBone(0, 4, "halfback_foot01");
            AnimationController.SetFootstepBone(1, 4, "halfback_foot02");

            AnimationController.SetFootstepBone(0, 5, "halffront_foot01");
            AnimationController.SetFootstepBone(1, 5, "halffront_foot02");
        }

        /// <summary>
        /// One state-effect bone per orientation index. The six indices follow the orientation
        /// order, so 4 and 5 mirror 2 and 1.
        /// </summary>
        protected override void SetupStateEffects()
        {
            AnimationController.SetStateEffectBone(0, "front_state_effects");
            AnimationController.SetStateEffectBone(1, "halffront_state_effects");
            AnimationController.SetStateEffectBone(2, "halfback_state_effects");
            AnimationController.SetStateEffectBone(3, "back_state_effects");
            AnimationController.SetStateEffectBone(4, "halfback_state_effects");
            AnimationController.SetStateEffectBone(5, "halffront_state_effects");
        }

        /// <summary>
        /// Maps the aim stick's x/y onto world x/z. Any deflection above 0.001 replaces the facing
        /// direction, capped to unit length. The y component is then forced to 0.5 for an upward
        /// throw arc. Example: stick (0.6, 0.8) gives (0.6, 0.5, 0.8); a centred stick while facing
        /// (1, 0, 0) gives (1, 0.5, 0).
        /// </summary>
        Vector3 GetThumbstickAimDirection()
        {
            Vector3 aimDir = CurrentFacingDir;
            Vector3 dir = new Vector3(player.PlayerInput.AimDirection.x, 0, player.PlayerInput.AimDirection.y);
            float mag = dir.magnitude;

            if (mag > 0.001f)
            {
                if (mag > 1) dir.Normalize();
                aimDir = dir;
            }

            aimDir.y = 0.5f;

            return aimDir;
        }

        /// <summary>
        /// Unit vector from the player to the target. Unlike the thumbstick path, it keeps the real
        /// height difference instead of a fixed 0.5 lift.
        /// </summary>
        Vector3 GetAutoAimDirection(GameObject target)
        {
            Vector3 delta = target.transform.position - transform.position;
            float mag = delta.magnitude;
            return delta / mag;
        }

        public void InitializeNewGameInventory()
        {
            InventoryManager.Instance.AddItem(hiddenPlayerInventory, "item_ing_twig", 2, startingItem:true);
        }

        /// <summary>
        /// Hits during the hurt cooldown are ignored entirely. Otherwise every hit stops the
        /// current action and ends any movement stall, whatever its damage.
        /// </summary>
        public void TakeDamage(int damage)
        {
            if (health.HurtCooldown > 0)
                return;

            // Last chance at the last health before the player is about to die.
            bool interruptAction = false;
            // Last-chance rule: being hit mid-action (movement still stalled) with exactly 1
            // health cancels the action instead of killing. The damage becomes 0, but the blood
            // effect, shake and flash still play.
            if (StallMovementUntil > Time.time && health.Current == 1)
            {
                interruptAction = true;
                Debug.Log("Action was interrupted on last hit of health! That was a close one...");
            }

            AnimationController.StopAction();
            StallMovementUntil = Time.time;
            UIGame.Instance.cancelBookOpen = false;

            if (interruptAction)
            {
                damage = 0;
            }

            // The cooldown starts before health is lowered, so it also applies to hits absorbed by
            // god mode or by the last-chance rule.
            health.StartCooldown();
            if(!cheatGodMode)
                health.Lower(damage);
            player.PlayerInput.Rumble(RumbleAmount.MEDIUM);

            if(!interruptAction)
                UIGame.Instance.Event_PlayerHealthDamaged.Run(health.Current);

            if (damage > 0 || interruptAction)
                ParticleEffectManager.Instance.CreateEffect(gameObject, "hit_blood");
            else
                ParticleEffectManager.Instance.CreateEffect(gameObject, "hit_basic");

            WytchAudio.PostEvent("Play_Player_Hurt", gameObject);

            // Survival is judged after lowering. Example: with 2 health and 1 damage, 1 remains
            // and the camera shakes; with 1 health while not mid-action, nothing is left and
            // StartDie runs.
            if (health.Current >= 1 || interruptAction)
            {
                Engine.Instance.Event_CameraShake.Run(CameraShakeSize.MEDIUM);
                Engine.Instance.Event_CameraFlash.Run(0.2f);
            }

            else
                StartDie();
        }

        /// <summary>
        /// The parameter hides the health field, so the Health property is used to reach the
        /// component.
        /// </summary>
        public void AddHealth(int health)
        {
            Health.Raise(health);
            UIGame.Instance.Event_PlayerHealthAdded.Run(Health.Current);
        }

        /// <summary>
        /// isDead makes repeat calls do nothing. It is set only at the very end, after all of the
        /// death setup below has run.
        /// </summary>
        protected override void StartDie()
        {
            if (isDead) { return; }

            var spellEffects = GetComponents<SpellEffect>();

            foreach(var eff in spellEffects)
            {
                if(eff != null)
                    eff.RemoveSpell();
            }
            
            // Every behaviour flag is cleared so no movement-speed, hiding, sleeping or hostility
            // state carries into the defeated pose.
            IsSleeping = false;
            IsHidden = false;
            IsRunning = false;
            IsEating = false;
            IsRecovering = false;
            IsOnPath = false;
            IsInSlowZone = false;
            isStopped = false;
            IsFeared = false;
            IsHostile = false;
            IsSeekingFood = false;

            if (!String.IsNullOrEmpty(deathParticles))
                ParticleEffectManager.Instance.CreateEffect(gameObject, deathParticles);

            DropItemsOnDeath();

            WytchAudio.Instance.StopMusic();

            // Movement is stalled for 3 s and facing locked for 2 s. The scene change at 5 s comes
            // after both, handled by Update.
            StallMovementUntil = Time.time + 3f;
            LockTargetFacingUntil = Time.time + 2f;

            deathSceneChangeAt = Time.time + 5f;

            WytchAudio.PostEvent("Play_sfx_player_die", gameObject);
            // AutoRemove is turned off so Defeated stays until WorldEvent_OnSceneChangeEnd
            // destroys it after the respawn.
            CharacterFlagE.AddComponentWithEvent<Defeated>(gameObject).AutoRemove = false;

            // InterruptAnimation's flag is cleared at once, so HandleSpineEvent does not swallow
            // the next event, such as defeated_end.
            InterruptAnimation();
            animationInterrupted = false;

            Event_OnDeath.Run();

            AnimationController.SetReaction("defeated");

            isDead = true;
        }

        /// <summary>
        /// Counts every unit in the hidden inventory, scales the count by the drop percentage
        /// (truncated) and caps it at the maximum. Example: 10 units at 0.3 with a cap of 5 drops
        /// up to 3.
        /// </summary>
        public void DropItemsOnDeath()
        {
            var totalItemCount = 0;

            foreach (var hiddenInventorySlot in hiddenPlayerInventory.Slots)
            {
                if (hiddenInventorySlot.Quantity > 0)
                {
                    for (var i = 0; i < hiddenInventorySlot.Quantity; i++)
                    {
                        totalItemCount++;
                    }
                }
            }

            totalItemCount = Mathf.Min((int) (totalItemCount *
                                              Engine.Instance.PlayerSettings.PercentageOfItemsDroppedOnDeath),
                Engine.Instance.PlayerSettings.MaxItemsDroppedOnDeath);

            // Each pass picks one random slot. An empty slot or a quest item skips that pass
            // without retrying, so fewer items than computed can drop. Each dropped unit is
            // spawned at the base inventory's position and removed by name.
            for (var i = 0; i < totalItemCount; i++)
            {
                var slot = hiddenPlayerInventory.Slots.GetRandomElement();

                if (slot.Quantity <= 0 || slot.Item.QuestItem) continue;
                
                LootManager.Instance.Explode(inventory.transform.position,
                    slot.Item.gameObject, 1);
                InventoryManager.Instance.RemoveQuantityFromSlotByName(
                    hiddenPlayerInventory,
                    slot.Item.name, 1);
            }
        }

        
        /// <summary>
        /// Target of the delayed call scheduled in Awake.
        /// </summary>
        void EnableNavMeshAgent()
        {
            NavMeshAgent.enabled = true;
        }

        /// <summary>
        /// Nothing runs, not even base.Update, unless the UI focus is the game and the engine is
        /// ready. This also delays the death transition until both hold.
        /// </summary>
        protected override void Update()
        {
            if (UIManager.Instance.Focus != Focus.GAME)
            {
                return;
            }

            if (!Engine.Instance.IsReady) return;

            base.Update();

            if (skipUpdate)
            {
                EnableInputComponent(false);
                AnimationController.SetOrientation(Engine.Instance.InputSettings.HalfFrontWakeupDirection);
                return;
            }


            // Ends the day first, then asks for the witch-house scene at its respawn entrance.
            // Resetting the timer keeps this from firing again on later frames.
            if (deathSceneChangeAt > 0 && deathSceneChangeAt < Time.time)
            {
                Engine.Instance.Event_DayEnded.Run();
                Engine.Instance.Event_ChangeScenes.Run(Engine.Instance.PlayerSettings.WitchHouseScene, Engine.Instance.PlayerSettings.WitchHouseRespawnEntrance, true);
                deathSceneChangeAt = 0;
            }
        }

        protected override void UpdateMovement()
        {
            var inputDir = Vector2.zero;
            var currAction = AnimationController.CurrentAction;

            // Speed is read first because MovementSpeed also rewrites IsRunning for the next
            // frame.
            var speed = MovementSpeed();


            bool movementOverriden = false;

            // While stalled, the current direction is zeroed but the nav path is kept (clearPath
            // false), so a queued walk-to-target resumes afterwards.
            if (StallMovementUntil > Time.time)
            {
                ResetMovement(false);
                return;
            }

            // While a halt callback is set, stick input is ignored. Once the agent has nearly
            // stopped (below 0.01), the callback runs once and is cleared.
            if (player.HaltUntilComplete == null)
            {
                inputDir = player.PlayerInput.MoveDirection;
            }
            else
            {
                if (NavMeshAgent.velocity.magnitude < 0.01f)
                {
                    player.HaltUntilComplete();
                    player.HaltUntilComplete = null;
                }
            }

            // Stick input beyond the deadzone on either axis cancels a click-to-move path and its
            // pending interact or use. Without such a path, it clears the inspected interaction
            // instead.
            if (Mathf.Abs(inputDir.x) > Engine.Instance.InputSettings.InputDeadzone || Mathf.Abs(inputDir.y) > Engine.Instance.InputSettings.InputDeadzone)
            {
                if (player.IsMovingToTargetDestination)
                {
                    NavMeshAgent.ResetPath();
                    player.IsMovingToTargetDestination = false;
                    player.IsMovingToInteract = false;
                    player.IsMovingToUseItem = false;
                }
                else
                {
                    player.InspectorInteraction = null;
                }
            }

            var rampDirection = GetRampDirection();
            var rampTime = CharacterProperties.RampTime;

            if (StallMovementUntil > 0 && StallMovementUntil > Time.time)
            {
                CurrentMoveDir *= 0.25f;
                TargetMoveDir = Vector3.zero;
                movementOverriden = true;
            }

            // When the player has already set TargetMoveDir this frame, the stick value below must
            // not overwrite it.
            if (player.TargetMoveDirHandled && !movementOverriden)
            {
                movementOverriden = true;
            }

            if (!movementOverriden)
            {
                TargetMoveDir = new Vector3(inputDir.x, 0, inputDir.y);
            }

            // Fear runs away from RunAwaySource, with stick input weighted five times to steer.
            // Example: away (2, 0, 0) and stick up (0, 0, 1) give (2, 0, 5), then normalized.
            if (IsFeared)
            {
                TargetMoveDir = transform.position - RunAwaySource.position;
                TargetMoveDir =
                    (TargetMoveDir + new Vector3(inputDir.x, 0, inputDir.y) * 5).normalized;
            }

            // Only magnitudes above 0.75 are normalized, so a half-pushed stick (0.5) stays at
            // half speed, while 0.8 jumps to full.
            if (TargetMoveDir.magnitude > 0.75f) TargetMoveDir.Normalize();

            // movementRampTime moves up or down by deltaTime inside 0..rampTime, and the curve is
            // sampled at its fraction. Example: with a 0.2 s ramp, 0.1 s of input samples the
            // curve at 0.5. The ramp-down lerps from the last ramped-up direction, so the player
            // slows along their previous heading.
            if (TargetMoveDir.magnitude > 0 && rampDirection)
            {
                movementRampTime =
                    Mathf.Clamp(movementRampTime + Time.deltaTime, 0, rampTime);
                CurrentMoveDir = Vector3.Lerp(Vector3.zero, TargetMoveDir,
                    CharacterProperties.MoveRampUpCurve.Evaluate(movementRampTime / rampTime));

                lastRampUpCurrentMoveDir = CurrentMoveDir;
            }
            else
            {
                movementRampTime =
                    Mathf.Clamp(movementRampTime - Time.deltaTime, 0, rampTime);
                CurrentMoveDir = Vector3.Lerp(Vector3.zero, lastRampUpCurrentMoveDir,
                    CharacterProperties.MoveRampDownCurve.Evaluate(movementRampTime / rampTime));
            }

            //For making a character move faster/slower on the Z axis than the X axis
            CurrentMoveDir = new Vector3(CurrentMoveDir.x, CurrentMoveDir.y,
                CurrentMoveDir.z * CharacterProperties.ZSpeedMultiplier);

            if (player.IsMovingToTargetDestination)
            {
                // Arrival is only tested once the agent has finished computing its path. Until
                // then, the agent drives the player along it.
                if (!NavMeshAgent.pathPending)
                {
                    var target = player.GetTargetPosition();
                    var dist = Vector3.Distance(transform.position, target);
                    var accessTargetPos = false;

                    // Using an item counts as arrived when the player stands in any of the
                    // target's entity areas. If the target has no areas, it falls back to the same
                    // edge-distance test as interacting.
                    if (player.IsMovingToUseItem)
                    {
                        if (player.targetEntityAreas.Length > 0)
                        {
                            for (var i = 0; i < player.targetEntityAreas.Length; i++)
                            {
                                if (player.targetEntityAreas[i].charactersInArea.Contains(this))
                                {
                                    accessTargetPos = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            //Stop the player if they get close enough to the item.
                            accessTargetPos = dist - NavMeshAgent.radius < CharacterProperties.MaxInteractDistance;
                        }
                    }
                    else if (player.IsMovingToInteract)
                    {
                        //Stop the player if they get close enough to the item and interact.
                        accessTargetPos = dist - NavMeshAgent.radius < CharacterProperties.MaxInteractDistance;
                    }
                    else
                    {
                        //Stop the player when on the destination.
                        accessTargetPos = dist < 0.1f;
                    }

                    // On arrival, the agent is stopped and its path cleared before the queued use
                    // or interact runs. Use-item clears both pending flags because it was queued
                    // with both.
                    if (accessTargetPos)
                    {
                        NavMeshAgent.isStopped = true;
                        NavMeshAgent.ResetPath();

                        player.IsMovingToTargetDestination = false;
                        if (player.IsMovingToUseItem)
                        {
                            player.IsMovingToUseItem = false;
                            player.IsMovingToInteract = false;
                            player.UseSelectedItem();
                        }
                        else if (player.IsMovingToInteract)
                        {
                            player.IsMovingToInteract = false;
                            player.Interact();
                            player.Event_TargetEntityChanged.Run(player.TargetEntity);
                        }
                    }
                }
            }
            else
            {
                // The agent integrates velocity itself, so no deltaTime is applied here. The
                // no-clip fallback moves the transform per frame instead.
                if (NavMeshAgent != null && NavMeshAgent.enabled == true)
                {
                    movementVelocity = CurrentMoveDir * speed * movementMultiplier;
                    NavMeshAgent.velocity = movementVelocity;
                }
                else
                    transform.position += CurrentMoveDir * speed * Time.deltaTime * movementMultiplier;
            }

            ValidateIdleFlag();
        }

        /// <summary>
        /// Unlike ResetMovement, this clears the input, the target direction and all pending path
        /// flags, but leaves lastRampUpCurrentMoveDir and movementRampTime as they are.
        /// </summary>
        public void CancelMovement()
        {
            player.PlayerInput.MoveDirection = Vector3.zero;
            NavMeshAgent.ResetPath();
            TargetMoveDir = Vector3.zero;
            CurrentMoveDir = Vector3.zero;

            player.IsMovingToTargetDestination = false;
            player.IsMovingToInteract = false;
            player.IsMovingToUseItem = false;

            NavMeshAgent.velocity = Vector3.zero;
        }

        /// <summary>
        /// Keeps the Idle flag component present exactly when movementVelocity is zero, adding it
        /// through CharacterFlagE and destroying it on any movement.
        /// </summary>
        public void ValidateIdleFlag()
        {
            Idle idle;
            TryGetComponent(out idle);

            if (movementVelocity.magnitude > 0)
            {
                if (idle)
                {
                    Destroy(idle);
                }
            }
            else if (movementVelocity.magnitude < 0.01f)
            {
                if (!idle)
                {
                    CharacterFlagE.AddComponentWithEvent<Idle>(gameObject);
                }
            }
        }

        /// <summary>
        /// With clearPath false, the agent's path and velocity are left alone. Only the eased
        /// direction and ramp memory are zeroed. The agent is touched only when it is active and
        /// enabled.
        /// </summary>
        public void ResetMovement(bool clearPath = true)
        {
            if (NavMeshAgent.isActiveAndEnabled && clearPath)
            {
                NavMeshAgent.ResetPath();
                NavMeshAgent.velocity = Vector3.zero;
            }

            CurrentMoveDir = Vector3.zero;
            lastRampUpCurrentMoveDir = Vector3.zero;
        }

        /// <summary>
        /// Walking onto a path sets IsRunning, and leaving one clears it. Because run speed is
        /// chosen from IsRunning before that update, the change takes effect one call later.
        /// Example: with walk 3, run 5 and a path multiplier of 1.5, the first frame on a path
        /// gives 4.5 and later frames give 7.5. The cheat speed returns early and leaves IsRunning
        /// as it is.
        /// </summary>
        public float MovementSpeed()
        {
            if (cheatWalkSpeedOn)
                return CharacterProperties.CheatWalkSpeed;

            float val = IsRunning ? CharacterProperties.RunSpeed : CharacterProperties.WalkSpeed;

            if (IsOnPath)
            {
                val *= CharacterProperties.PathSpeedMultiplier;
                IsRunning = true;
            }
            else
            {
                IsRunning = false;
            }

            if (IsInSlowZone)
            {
                val *= CharacterProperties.SlowZoneSpeedMultiplier;
            }

            return val;
        }

        /// <summary>
        /// None needs no station. Otherwise, every CraftingStation in the scene is scanned for a
        /// matching type within 1.5 times the interact distance, measured from the agent's edge.
        /// </summary>
        public bool IsNearCraftingStation(CraftingStationType craftingStationType)
        {
            if (craftingStationType == CraftingStationType.None) return true;

            foreach (var o in FindObjectsOfType<CraftingStation>())
            {
                var dist = Vector3.Distance(transform.position, o.transform.position) - NavMeshAgent.radius;
                if (dist < CharacterProperties.MaxInteractDistance * 1.5f
                    && o.CraftingStationType == craftingStationType)
                    return true;
            }

            return false;
        }
        
        protected override void OnDrawGizmosSelected()
        {
            if (DrawGizmos)
            {
                base.OnDrawGizmosSelected();

                //Movement Velocity
                Gizmos.color = Color.green;
                Gizmos.DrawLine(transform.position, transform.position + NavMeshAgent.velocity);

                //Player Facing Direction
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(transform.position, transform.position + (CurrentFacingDir * 3));
            }
        }

        /// <summary>
        /// Six orientation slots, with half-back and half-front repeated at 4 and 5. Footstep and
        /// state-effect bone indices rely on this order.
        /// </summary>
        protected override void SetOrientationBones()
        {
            AnimationController.AddOrientationBone("front");
            AnimationController.AddOrientationBone("halffront");
            AnimationController.AddOrientationBone("halfback");
            AnimationController.AddOrientationBone("back");
            AnimationController.AddOrientationBone("halfback");
            AnimationController.AddOrientationBone("halffront");
        }

        /// <summary>
        /// Root animation stops once dead, so it cannot move the player out of the defeated pose.
        /// </summary>
        protected override void UpdateRootAnimation()
        {
            if (isDead) return;
            base.UpdateRootAnimation();
        }

        /// <summary>
        /// Makes HandleSpineEvent drop the next Spine event it receives, without handling it or
        /// passing it to the base class.
        /// </summary>
        public override void Attack()
        {
            base.Attack();
            animationInterrupted = true;
        }

        /// <summary>
        /// Does nothing if the same action is already playing. An empty name falls back to
        /// "spellcast". The selected slot is stored as action property 0 for the later spellcast
        /// event, and movement stalls for the action animation's length.
        /// </summary>
        public void StartCast(string animationName, GameObject effector = null)
        {
            if (AnimationController.CurrentAction == animationName) return;

            if (effector != null)
            {
                Vector3 delta = effector.transform.position - this.transform.position;
                TargetFacingDir = new Vector3(delta.x, 0, delta.z);
            }

            if (String.IsNullOrEmpty(animationName))
                AnimationController.SetAction("spellcast", player.ItemBar.SelectedInventorySlot);
            else
                AnimationController.SetAction(animationName, player.ItemBar.SelectedInventorySlot);

            var track = AnimationController.GetTrack(AnimationType.Action);

            StallMovementUntil = Time.time + track.animation.duration;
        }

        /// <summary>
        /// Targeted casts store [slot, target], so the spellcast event takes the OnCastTarget
        /// branch. Only an exact "" name falls back to "spellcast_front". The final assignment
        /// overrides both branches, so the stall always ends 0.7 s from now.
        /// </summary>
        public void StartCastWithTarget(string animationName, GameObject target = null)
        {
            if (target == null)
            {
                StartCast(animationName);
            }
            else
            {
                if (animationName == "")
                {
                    AnimationController.SetAction("spellcast_front", player.ItemBar.SelectedInventorySlot, target);
                }
                else
                {
                    AnimationController.SetAction(animationName, player.ItemBar.SelectedInventorySlot, target);
                }

                var track = AnimationController.GetTrack(AnimationType.Action);

                StallMovementUntil = Time.time + track.animation.duration;

                TargetFacingDir = Vector3.back;
                CurrentFacingDir = Vector3.back;
            }

            StallMovementUntil = Time.time + 0.7f;
        }

        /// <summary>
        /// Stores [slot] or [slot, target] as action properties. The throw Spine event picks
        /// auto-aim or thumbstick aim from how many are present.
        /// </summary>
        public void StartThrow(GameObject target = null)
        {
            var slot = player.ItemBar.SelectedInventorySlot;

            if (target == null)
            {
                AnimationController.SetAction("throw", slot);
            }
            else
            {
                AnimationController.SetAction("throw", slot, target);
            }


            StallMovementUntil = Time.time + 0.7f;
            ResetMovement();
        }

        /// <summary>
        /// Refuses objects still flying as throwables, and anything at all while attacking,
        /// flinching or defeated.
        /// </summary>
        public override bool CanInteractWith(GameObject obj)
        {
            var throwable = obj.GetComponent<Throwable>();

            var canInteract = throwable == null || !throwable.IsInAir;
            var conditions = !IsAttacking && !IsFlinching && !IsDefeated;

            return base.CanInteractWith(obj) && canInteract && conditions;
        }

        /// <summary>
        /// Stores interactObj as action property 0, which the pickup_grab Spine event reads to run
        /// the interaction. Facing is locked for 90% of the animation, e.g. 0.9 s of a 1 s pickup.
        /// </summary>
        public void StartPickup(GameObject interactObj)
        {
            if (!CanInteractWith(interactObj)) return;

            if (AnimationController.CurrentAction != "pickup_front")
            {
                InteractionManager.Instance.BlockInteraction(gameObject, interactObj);
                AnimationController.SetAction("pickup_front", interactObj);

                var track = AnimationController.GetTrack(AnimationType.Action);

                StallMovementUntil = Time.time + 0.7f;

                if (interactObj != null)
                {
                    Vector3 delta = interactObj.transform.position - this.transform.position;
                    TargetFacingDir = new Vector3(delta.x, 0, delta.z);
                }

                LockTargetFacingUntil = Time.time + track.animation.duration * 0.9f;

                NavMeshAgent.ResetPath();
            }
        }

        /// <summary>
        /// Stores [interactObj, selected item] so the interact Spine event can pass both to
        /// InteractionManager. The player then turns to face Vector3.back.
        /// </summary>
        public void StartInteract(GameObject interactObj)
        {
            if (!CanInteractWith(interactObj)) return;

            if (AnimationController.CurrentAction != "interact")
            {
                InteractionManager.Instance.BlockInteraction(gameObject, interactObj);
                AnimationController.SetAction("interact", interactObj, ItemBar.Instance.SelectedItem);

                var track = AnimationController.GetTrack(AnimationType.Action);

                StallMovementUntil = Time.time + 0.7f;

                LockTargetFacingUntil = Time.time + track.animation.duration * 0.9f;

                TargetFacingDir = Vector3.back;

                NavMeshAgent.ResetPath();
            }
        }

        /// <summary>
        /// The place Spine event later reads the stored slot and calls OnPlace. Movement is stalled
        /// for 1 s and the path is cleared.
        /// </summary>
        public void StartPlace()
        {
            var slot = player.ItemBar.SelectedInventorySlot;
            AnimationController.SetAction("place_front", slot);
            StallMovementUntil = Time.time + 1f;
            ResetMovement();
        }

        public void StartHurt()
        {
            AnimationController.SetReaction("flinch");
            AnimationController.StopAction();
        }

        public bool StartCraft(Recipe recipe)
        {
            return OnCraft(recipe);
        }

        /// <summary>
        /// Goes through Player.Instance rather than the cached player field.
        /// </summary>
        public void EnableInputComponent(bool b)
        {
            Player.Instance.PlayerInput.enabled = b;
        }

        public override void OnEat()
        {
            base.OnEat();
            ParticleEffectManager.Instance.CreateEffect(gameObject, "witch_consume");
        }

        public override void OnUseSelf(InventorySlot slot)
        {
            base.OnUseSelf(slot);
            ParticleEffectManager.Instance.CreateEffect(gameObject, "witch_consume");
        }

        /// <summary>
        /// Throws a fresh copy of the item's object, not the inventory item itself, adding a
        /// Throwable when it has none. Any Plant component is destroyed at once so the copy does
        /// not behave as a plant. The launch point is three quarters of the agent's height above
        /// the player's position.
        /// </summary>
        public override void OnThrow(InventorySlot slot, GameObject target = null)
        {
            var throwObj = Instantiate(slot.Item.gameObject) as GameObject;

            var throwable = throwObj.GetComponent<Throwable>();

            if (throwable == null) throwable = throwObj.AddComponent<Throwable>();

            var angle = CurrentFacingDir;

            var plant = throwObj.GetComponent<Plant>();
            var inflictPos = transform.position + new Vector3(0, NavMeshAgent.height * 0.75f, 0);
            DestroyPlacedSpell destroyOnActivate = throwObj.GetComponent<DestroyPlacedSpell>();

            if (plant != null)
                DestroyImmediate(plant);


            if (target != null)
            {
                angle = GetAutoAimDirection(target);
            }
            else
            {
                angle = GetThumbstickAimDirection();
            }

            throwable.Throw(angle, inflictPos, CharacterProperties.ThrowStrength);

            // One unit leaves the slot only after the throw is launched. A DestroyPlacedSpell on
            // the copy is then marked activated.
            InventoryManager.Instance.RemoveQuantityFromSlot(slot, 1);

            if(destroyOnActivate)
            {
                destroyOnActivate.SetActivated();
            }
        }

        /// <summary>
        /// Searches the hidden, base and tool inventories. Inside the witch house, every
        /// ItemContainer with an Inventory is added as well. A missing crafting station returns
        /// false with a message and removes nothing.
        /// </summary>
        public bool OnCraft(Recipe recipe)
        {
            bool success = true;


            var invs = new List<Inventory>()
            {
                HiddenPlayerInventory,
                Inventory,
                PlayerToolInventory,
            };
            if (Engine.Instance.CurrentSceneName == "witchhouse_house")
            {
                foreach (var itemContainer in FindObjectsOfType<ItemContainer>())
                {
                    var inv = itemContainer.gameObject.GetComponent<Inventory>();
                    if (inv == null) continue;
                    invs.Add(inv);
                }
            }

            if (InventoryManager.Instance.HasIngredientsForRecipe(invs, recipe))
            {
                var craftingStation = recipe.GetRequiredCraftingStation();

                if (craftingStation != CraftingStationType.None)
                {
                    if (!IsNearCraftingStation(craftingStation))
                    {
                        var stationName = craftingStation.ToString().ToLower();
                        UIGame.AddConsoleMessage($"Must be near a ", $"{stationName}!");
                        success = false;
                        return success;
                    }
                }

                var item = recipe.GetComponent<InventoryItem>();


                //Subtract ingredients from inventories
                foreach (var ingredient in recipe.RequiredIngredients)
                {
                    Engine.Instance.QuestSpecialEvents.RemoveItemFromInventory(
                        Engine.Items[ingredient.name], 1);
                }

                //Add crafted object to inventories
                if (item.IsIngredient)
                {
                    InventoryManager.Instance.AddItem(hiddenPlayerInventory, item.name, 1);
                }
                else if (!item.IsIngredient && InventoryManager.Instance.CanAddItem(Inventory, item.name, 1)
                         && !InventoryManager.Instance.HasItem(PlayerToolInventory, item.name))
                {
                    InventoryManager.Instance.AddItem(inventory, item.name);
                }
                else if (!item.IsIngredient && InventoryManager.Instance.CanAddItem(playerToolInventory, item.name, 1, 0))
                {
                    InventoryManager.Instance.AddItem(playerToolInventory, item.name);
                }
                else
                {
                    LootManager.Instance.Drop(gameObject.transform.position, item.gameObject, slotResult: -1);
                }

                UIGame.AddConsoleMessage("Crafted", $" <color=#42f2ff>{item.Entity.GetDisplayNameLocalized()}</color>");

                SetAction("craft_front");
                StallMovementUntil = Time.time + 0.5f;
                ParticleEffectManager.Instance.CreateEffect(gameObject, "craft");
            }
            else
            {
                UIGame.AddConsoleMessage("Not enough ingredients!");
                success = false;
            }
            
            ingredientSlotResults.Clear();
            edibleSlotResults.Clear();
            
            return success;
        }

        public void OnItemPickedUp(InventoryItem item, bool playPickupAnimation = true,  Action animationCallback = null, InventorySlot slot = null)
        {
            // Items not registered with the engine are rejected before any notification, animation
            // or event.
            if (!Engine.Items.ContainsKey(item.name))
            {
                Debug.LogError(item.name +
                               " is not in the engine and cannot be interacted with. Ensure that this item exists as it does in the project and is added to the engine in the project, not just the scene");
                return;
            }

            var instanceItem = Engine.Items[item.name];

            Debug.Log("Picked Up: " + instanceItem.name, instanceItem);

            UIGame.Instance.itemNotificationDisplay.AddNotification(instanceItem);

            if (playPickupAnimation)
                UIGame.Instance.Event_ItemPickupAnimation.Run(item, animationCallback, slot);

            
            var recipe = instanceItem.GetComponent<Recipe>();
            
            // The check uses the picked-up object, while the recipe sent comes from the engine's
            // instance. PlayerEvent_AddRecipe, subscribed in Start, receives it.
            if (item.GetComponent<Recipe>())
                Player.Instance.Event_AddRecipe.Run(recipe);
            
            

            Event_PlayerPickedUpItem.Run(instanceItem);
        }

        /// <summary>
        /// Learning a recipe also learns every ingredient that is itself a recipe, recursively. The
        /// name is added before recursing, so a recipe reached again along the chain is skipped.
        /// Each new recipe rechecks objectives, fires the learned event and shows a notification.
        /// </summary>
        void PlayerEvent_AddRecipe(Recipe newRecipe)
        {
            if (newRecipe != null && !discoveredRecipes.Contains(newRecipe.name))
            {
                Debug.Log("New Recipe: " + newRecipe.name, newRecipe);
                discoveredRecipes.Add(newRecipe.name);
                Engine.Instance.CheckOpenObjectiveItems();
                Player.Instance.Event_NewRecipeLearned.Run(newRecipe.name);
                
                UIGame.Instance.itemNotificationDisplay.AddNotification(newRecipe);
                
                var ingredients = newRecipe.RequiredIngredients;
                foreach(var ingredient in ingredients)
                {
                    Recipe ingredientRecipe = ingredient.GetComponent<Recipe>();
                    if(ingredientRecipe != null)
                    {
                        PlayerEvent_AddRecipe(ingredientRecipe);
                    }
                }
               
            }
        }

        /// <summary>
        /// In the witch house, the wake-up animation plays with input blocked through skipUpdate,
        /// and the wakeup_end Spine event finishes it. In other scenes, the player is made ready at
        /// once.
        /// </summary>
        void WorldEvent_PreDayStarted()
        {
            if (Engine.Instance.CurrentSceneName == "witchhouse_house")
            {
                skipUpdate = true;

                AnimationController.SetupOrientationAngles();
                AnimationController.SetAction("wakeup_halffront2");

                StallMovementUntil = Time.time + 3.5f;
                ResetMovement();
            }
            else
                InititializePlayerFromWakeup();
        }

        /// <summary>
        /// After a death-triggered scene change, removes the persistent Defeated flag, refills
        /// health, tells the UI and ends the defeated reaction.
        /// </summary>
        void WorldEvent_OnSceneChangeEnd()
        {
            IsOnPath = false;

            if (isDead)
            {
                Destroy(player.Character.GetComponent<Defeated>());
                player.Character.Health.RestoreToMax();
                UIGame.Instance.Event_PlayerHealthAdded.Run(player.Character.Health.Current);
                player.Character.AnimationController.StopReaction();
                isDead = false;
            }
        }

        /// <summary>
        /// Most branches carry out the action whose properties the Start* methods stored: index 0
        /// is the slot or object and index 1 an optional target. The end-marker events do nothing
        /// here and fall through to the base handler.
        /// </summary>
        protected override void HandleSpineEvent(TrackEntry entry, Spine.Event e)
        {
            if (animationInterrupted)
            {
                animationInterrupted = false;
                return;
            }

            if (e.Data.name == "craft_front_end" ||
                e.Data.name == "harvest_front_end" ||
                e.Data.name == "spellcast_front_end" ||
                e.Data.name == "pickup_front_end")
            {
            }
            else if (e.Data.name == "harvest_stab")
            {
                spineEventHandled = true;
                WytchAudio.PostEvent("Play_Harvest_Body", this.gameObject);
            }
            else if (e.Data.name == "deal_damage")
            {
                if (IsAttacking)
                {
                    Attack();
                    WytchAudio.PostEvent("Play_sfx_player_attack", this.gameObject);
                }
            }
            else if (e.Data.name == "pickup_grab")
            {
                var interactGo = AnimationController.ActionProperties[0] as GameObject;

                InteractionManager.Instance.Interact(gameObject, interactGo);

                Player.Instance.cancelInteractInput = false;
                spineEventHandled = true;
            }
            else if (e.Data.name.StartsWith("footstep") && !player.isInvisible)
            {
                var fxData = GetFootstepData();

                string bone = null;

                if (e.Data.name.Contains("left"))
                {
                    bone = AnimationController.GetFootstepBone(0);
                }
                else
                {
                    bone = AnimationController.GetFootstepBone(1);
                }

                FootStepEffect(fxData, bone);
                spineEventHandled = true;
            }
            else if (e.Data.Name == "interact")
            {
                var actions = AnimationController.ActionProperties;
                var interactGo = actions[0] as GameObject;
                var itemGo = actions.Length > 1 ? actions[1] : null;

                InteractionManager.Instance.Interact(gameObject, interactGo, itemGo);
                Player.Instance.cancelInteractInput = false;
                spineEventHandled = true;
            }
            else if (e.Data.name == "eat")
            {
                OnEat();
                spineEventHandled = true;
                WytchAudio.PostEvent("Play_sfx_player_eat", this.gameObject);
            }
            else if (e.Data.name == "use")
            {
                var item = AnimationController.ActionProperties[0] as InventorySlot;
                OnUseSelf(item);
                UIGame.Instance.cancelBookOpen = false;
                Player.Instance.cancelInteractInput = false;
                spineEventHandled = true;
            }
            else if (e.Data.name == "throw")
            {
                if (AnimationController.ActionProperties.Length < 2)
                {
                    var item = AnimationController.ActionProperties[0] as InventorySlot;
                    OnThrow(item);
                }
                else
                {
                    var item = AnimationController.ActionProperties[0] as InventorySlot;
                    var target = AnimationController.ActionProperties[1] as GameObject;
                    OnThrow(item, target);
                }

                UIGame.Instance.cancelBookOpen = false;
                Player.Instance.cancelInteractInput = false;
                spineEventHandled = true;
                WytchAudio.PostEvent("Play_sfx_player_throw", this.gameObject);
            }
            else if (e.Data.name == "spellcast")
            {
                if (AnimationController.ActionProperties.Length > 1)
                    OnCastTarget(AnimationController.ActionProperties[0] as InventorySlot,
                        AnimationController.ActionProperties[1] as GameObject);
                else
                    OnCastSelf(AnimationController.ActionProperties[0] as InventorySlot);

                UIGame.Instance.cancelBookOpen = false;
                Player.Instance.cancelInteractInput = false;
                spineEventHandled = true;
                WytchAudio.PostEvent("Play_sfx_player_use_spell", this.gameObject);
            }
            else if (e.Data.name == "use_tool")
            {
                if (AnimationController.ActionProperties.Length > 1)
                    OnCastTarget(AnimationController.ActionProperties[0] as InventorySlot,
                        AnimationController.ActionProperties[1] as GameObject);
                else
                    OnCastSelf(AnimationController.ActionProperties[0] as InventorySlot);

                UIGame.Instance.cancelBookOpen = false;
                Player.Instance.cancelInteractInput = false;
                spineEventHandled = true;
            }
            else if (e.Data.name == "place")
            {
                var item = AnimationController.ActionProperties[0] as InventorySlot;
                OnPlace(item);
                UIGame.Instance.cancelBookOpen = false;
                Player.Instance.cancelInteractInput = false;
                spineEventHandled = true;
            }
            else if (e.Data.name == "wakeup_end")
            {
                InititializePlayerFromWakeup();
            }
            else if (e.Data.name == "defeated_end")
            {
                AnimationController.StopReaction();
                AnimationController.StopAction();
                Player.Instance.Event_SafeTogglePlayerVisibilityOff.Run();
            }


            base.HandleSpineEvent(entry, e);
        }

        /// <summary>
        /// Undoes the wake-up lock: input is enabled again, Update resumes normal processing and
        /// interaction is allowed.
        /// </summary>
        void InititializePlayerFromWakeup()
        {
            EnableInputComponent(true);

            skipUpdate = false;
            DisableInteraction = false;
        }
    }
}
