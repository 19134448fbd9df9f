/*
 * Drives a creature each frame: Update either clears its path or holds and releases the
 * NavMeshAgent, then eases facing toward its motion, picks a root animation from the state flags,
 * and finishes a pending death. Start runs setup in a fixed order, because orientation bones must
 * exist before state effects and the per-instance properties must exist before the walk speed is
 * read. Spine animation events go through HandleSpineEvent to particles, audio, footsteps, eating,
 * warnings and attacks. Death takes one of two routes: SetToDie plays the death root and Update
 * calls Die once it completes, while InstantDeath calls Die at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MBEvents;
using Spine;
using UnityEngine;
using UnityEngine.AI;

namespace Wytchwood
{
    public class Character : Interactable
    {
        public CharacterProperties CharacterProperties;
        /// <summary>
        /// Start copies this into both CurrentFacingDir and TargetFacingDir.
        /// </summary>
        public Vector3 initialAngle = Vector3.back;
        public string deathParticles;
        public bool CustomAnimations;
        public bool NoMoveAnimations;
        public bool DrawGizmos;

        public SpineAnimationController AnimationController { get; protected set; }
        public NavMeshAgent NavMeshAgent { get; protected set; }
        public Entity Entity { get; private set; }
        protected Inventory inventory;
        public Inventory Inventory => inventory;
        public MBEvent Event_OnDeath { get; } = new MBEvent();

        /// <summary>
        /// Used for facing only when there is no enabled agent; StopMovement zeroes it, and
        /// GetRampDirection compares it with lastRampUpCurrentMoveDir.
        /// </summary>
        public Vector3 TargetMoveDir;
        public Vector3 CurrentFacingDir;
        public Vector3 TargetFacingDir;
        /// <summary>
        /// A Time.time stamp: until it passes, UpdateFacing leaves TargetFacingDir as it is.
        /// </summary>
        public float LockTargetFacingUntil;
        /// <summary>
        /// A Time.time stamp: setting it to Time.time + 1 holds the agent for one second.
        /// </summary>
        public float StallMovementUntil;
        public float movementRampTime;
        public Vector3 lastRampUpCurrentMoveDir;
        /// <summary>
        /// Reapplied to the agent speed every frame, and also scales the velocity that
        /// UpdateRootAnimation compares to choose idle or moving.
        /// </summary>
        public float movementMultiplier = 1f;
        public Vector3 DebugGoToDestination;
        public Transform RunAwaySource { get; private set; }

        /// <summary>
        /// StartDie clears most of these, so the death root outranks every other state.
        /// </summary>
        public bool IsSleeping, IsHidden, IsRecovering, IsRunning, IsFeared, IsDying, IsEating, IsHostile, IsSeekingFood,
            IsFollowing, IsOnPath, IsInSlowZone, isStopped, setToDie, noMovement;
        /// <summary>
        /// Each one swallows a single later spine event and then resets itself.
        /// </summary>
        protected bool spineEventHandled, animationInterrupted;

        public bool IsAttacking => AnimationController != null && AnimationController.CurrentAction != null && AnimationController.CurrentAction.StartsWith("attack");
        public bool IsFlinching => AnimationController != null && AnimationController.CurrentReaction == "flinch";
        public bool IsDefeated => GetComponent<Defeated>() != null;
        public bool IsAlert => GetComponent<Alerted>() != null;

        /// <summary>
        /// The base speed before movementMultiplier.
        /// </summary>
        float agentSpeed;
        /// <summary>
        /// agentHeld is the last value written to NavMeshAgent.isStopped, so the agent is only
        /// touched when the hold changes; dead keeps Die from running twice.
        /// </summary>
        bool agentHeld, canOrient, dead, dropLootOnDeath = true, showDeathParticles = true;

        protected virtual void Awake()
        {
            Entity = GetComponent<Entity>();
            NavMeshAgent = GetComponent<NavMeshAgent>();
            AnimationController = GetComponentInChildren<SpineAnimationController>();
            inventory = GetComponent<Inventory>();
        }

        /// <summary>
        /// SetCharacterProperties must run before SetAgentSpeed, because after it
        /// CharacterProperties is never null.
        /// </summary>
        protected virtual IEnumerator Start()
        {
            CurrentFacingDir = TargetFacingDir = initialAngle;
            SetupAnimations();
            SetupStateEffects();
            SetCharacterProperties();
            SetKnownAreas();
            SetAgentSpeed(CharacterProperties.WalkSpeed);
            yield break;
        }

        protected virtual void Update()
        {
            // With noMovement set, the path is cleared every frame, and the hold logic in
            // UpdateMovement is skipped.
            if (noMovement)
            {
                StopMovement();
            }
            else
            {
                UpdateMovement();
            }
            UpdateFacing();
            UpdateRootAnimation();
            UpdateSecondaryAnimation();
            // setToDie is set by StartDie, and the death completes here on a later frame.
            if (setToDie && !dead)
            {
                // Dies when the death root has played once, or at once when there is no death root to play.
                TrackEntry track = AnimationController != null && AnimationController.CurrentRoot == "death" ? AnimationController.GetTrack(AnimationType.Root) : null;
                if (track == null || track.IsComplete)
                {
                    Die();
                }
            }
        }

        protected virtual void UpdateMovement()
        {
            if (NavMeshAgent == null || !NavMeshAgent.enabled)
            {
                return;
            }
            // Reapplied each frame, so a change to movementMultiplier takes effect without a call
            // to SetAgentSpeed.
            NavMeshAgent.speed = agentSpeed * movementMultiplier;
            bool hold = isStopped || setToDie || IsSleeping || StallMovementUntil > Time.time;
            // Writes only when the hold changes; while the agent is off the NavMesh, agentHeld
            // keeps its old value, so the write is tried again next frame.
            if (hold != agentHeld && NavMeshAgent.isOnNavMesh)
            {
                agentHeld = hold;
                NavMeshAgent.isStopped = hold;
                if (hold)
                {
                    // Zeroing velocity stops the agent at once instead of letting it slow down.
                    NavMeshAgent.velocity = Vector3.zero;
                }
            }
        }

        void UpdateFacing()
        {
            if (LockTargetFacingUntil <= Time.time)
            {
                // Only horizontal motion turns the character, and below a speed of 0.01 the last
                // facing is kept, so standing still does not reset it.
                Vector3 move = NavMeshAgent != null && NavMeshAgent.enabled ? NavMeshAgent.velocity : TargetMoveDir;
                move.y = 0;
                if (move.sqrMagnitude > 0.0001f)
                {
                    TargetFacingDir = move.normalized;
                }
            }
            // Eases at a rate of 15 per second: at 60 fps each frame moves a quarter of the way,
            // and Clamp01 caps a long frame at a full snap.
            CurrentFacingDir = Vector3.Lerp(CurrentFacingDir, TargetFacingDir, Mathf.Clamp01(Time.deltaTime * 15f));
            // canOrient is false unless every orientation bone was found.
            if (canOrient && CurrentFacingDir.sqrMagnitude > 0.0001f)
            {
                AnimationController.SetOrientation(CurrentFacingDir);
            }
        }

        protected virtual void UpdateRootAnimation()
        {
            if (AnimationController == null || CustomAnimations)
            {
                return;
            }
            string current = AnimationController.CurrentRoot;
            float velocity = NavMeshAgent != null ? NavMeshAgent.velocity.magnitude * movementMultiplier : 0f;
            // The first match wins: death, sleep, hidden, recover, then idle at speeds up to
            // 0.001, so a sleeping creature that is being pushed still plays sleep. With
            // NoMoveAnimations the current root is kept, and a null current root skips SetRoot.
            string wanted = setToDie ? "death" : IsSleeping ? "sleep" : IsHidden ? "hidden" : IsRecovering ? "recover"
                : velocity <= 0.001f ? "idle" : NoMoveAnimations ? current : IsRunning ? "run" : "walk";
            if (current != wanted && wanted != null)
            {
                AnimationController.SetRoot(wanted);
                // Reads CurrentRoot again, so movement stops only when the death root was actually
                // set.
                if (setToDie && AnimationController.CurrentRoot == "death")
                {
                    StopMovement();
                }
            }
            if (AnimationController.CurrentRoot == "walk" && NavMeshAgent != null)
            {
                // Walk playback follows the fraction of full speed: a speed of 2 with a velocity
                // of 1 evaluates WalkSpeedCurve at 0.5. A speed of 0 uses 1.
                float normalised = NavMeshAgent.speed > 0 ? Mathf.Clamp01(NavMeshAgent.velocity.magnitude / NavMeshAgent.speed) : 1f;
                AnimationController.GetTrack(AnimationType.Root).TimeScale = CharacterProperties.WalkSpeedCurve.Evaluate(normalised) * CharacterProperties.WalkAnimationSpeed;
            }
        }

        protected virtual void UpdateSecondaryAnimation()
        {
        }

        protected virtual void SetupAnimations()
        {
            if (AnimationController == null)
            {
                return;
            }
            AnimationController.SetEventHandler(HandleSpineEvent);
            SetOrientationBones();
            AnimationController.SetupFootstepBones();
            AnimationController.SetupStateEffectBones();
            AnimationController.SetupOrientationAngles();
            // canOrient is false when there are no orientation bones or when any of them is
            // missing.
            canOrient = AnimationController.orientationBones.Count > 0 && !AnimationController.orientationBones.Contains(null);
        }

        protected virtual void SetOrientationBones()
        {
            // A six-sided rig adds six bones and a four-sided rig adds four, with some names
            // repeated in that order; any other rig gets the single "body" bone.
            string[] bones = AnimationController.SideCount == AnimationSideCount.SixSided
                ? new[] { "front", "halffront", "halfback", "back", "halfback", "halffront" }
                : AnimationController.SideCount == AnimationSideCount.FourSided ? new[] { "front", "back", "back", "front" } : new[] { "body" };
            foreach (string bone in bones)
            {
                AnimationController.AddOrientationBone(bone);
            }
        }

        protected virtual void SetupStateEffects()
        {
            // One state-effect bone per orientation bone index; without an AnimationController the
            // loop condition skips everything.
            for (int i = 0; AnimationController != null && i < AnimationController.orientationBones.Count; i++)
            {
                AnimationController.SetStateEffectBone(i, "state_effects");
            }
        }

        /// <summary>
        /// When no asset is assigned, a fresh default instance is made instead.
        /// </summary>
        protected virtual void SetCharacterProperties()
        {
            // Each character works on its own copy, so runtime changes never reach the shared asset.
            CharacterProperties = CharacterProperties != null ? Instantiate(CharacterProperties) : ScriptableObject.CreateInstance<CharacterProperties>();
        }

        protected virtual void SetKnownAreas()
        {
        }

        protected virtual void OnDrawGizmosSelected()
        {
            if (!DrawGizmos)
            {
                return;
            }
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, DebugGoToDestination);
            Gizmos.DrawLine(transform.position, transform.position + TargetFacingDir);
        }

        /// <summary>
        /// The order of checks matters: animationInterrupted swallows the next event of any kind,
        /// pfx events that carry a string bypass spineEventHandled, and spineEventHandled swallows
        /// one other event.
        /// </summary>
        protected virtual void HandleSpineEvent(TrackEntry entry, Spine.Event e)
        {
            if (animationInterrupted)
            {
                animationInterrupted = false;
                return;
            }
            string name = e.Data.Name;
            if (!string.IsNullOrEmpty(e.String) && name.StartsWith("pfx_"))
            {
                // The rest of the event name after "pfx_" is passed along with the string.
                ParticleEffectManager.Instance.CreateEffect(gameObject, e.String, name.Replace("pfx_", ""));
                return;
            }
            if (spineEventHandled)
            {
                spineEventHandled = false;
                return;
            }
            if (name == "wwise_event")
            {
                WytchAudio.PostEvent(e.String, gameObject);
            }
            else if (name.StartsWith("footstep") && AnimationController != null)
            {
                // Names containing "left" use footstep bone 0, and all others use bone 1.
                FootStepEffect(GetFootstepData(), AnimationController.GetFootstepBone(name.Contains("left") ? 0 : 1));
            }
            else if (name == "eat")
            {
                OnEat();
            }
            else if (name == "poop")
            {
                OnPoop();
            }
            else if (name == "warn")
            {
                OnWarn();
            }
            else if (name == "attack")
            {
                GameObject target = GetActionTarget();
                // An AttackType component takes over the hit when there is a target; otherwise
                // Attack applies the default hit.
                if (TryGetComponent(out AttackType attackType) && target != null)
                {
                    attackType.StartAttack(target);
                }
                else
                {
                    Attack();
                }
            }
        }

        /// <summary>
        /// The reflection lookup is done once here, and the returned delegate reads the member on
        /// each call. A property wins over a field of the same name, and an unknown or non-bool
        /// state yields the constant invert. For example, a true state gives true, or false when
        /// invert is set.
        /// </summary>
        public virtual System.Func<bool> GetStateParticlePlayConditions(StateParticleEffectEntry entry)
        {
            // A state is any bool field or property of the character named as the entry's State.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo property = string.IsNullOrEmpty(entry.State) ? null : GetType().GetProperty(entry.State, flags);
            FieldInfo field = string.IsNullOrEmpty(entry.State) ? null : GetType().GetField(entry.State, flags);
            if (property?.PropertyType == typeof(bool))
            {
                return () => (bool)property.GetValue(this) != entry.invert;
            }
            if (field?.FieldType == typeof(bool))
            {
                return () => (bool)field.GetValue(this) != entry.invert;
            }
            return () => entry.invert;
        }

        /// <summary>
        /// Reads the first action property: a Component gives its GameObject, a GameObject gives
        /// itself, and anything else gives null.
        /// </summary>
        GameObject GetActionTarget()
        {
            object[] properties = AnimationController != null ? AnimationController.ActionProperties : null;
            object target = properties != null && properties.Length > 0 ? properties[0] : null;
            return target is Component component ? component.gameObject : target as GameObject;
        }

        public override bool Interact(GameObject otherGameObject, params object[] properties)
        {
            // A creature offers nothing itself: its other Interactables (loot, events) do the work.
            return false;
        }

        public override bool CanInteract(GameObject otherGameObject)
        {
            return base.CanInteract(otherGameObject) && !IsDying;
        }

        /// <summary>
        /// Unlike CanInteract, this also refuses once a death is pending.
        /// </summary>
        public virtual bool CanInteractWith(GameObject obj)
        {
            return obj != null && !IsDying && !setToDie;
        }

        public virtual bool SetAction(string animationName, params object[] properties)
        {
            return AnimationController != null && AnimationController.SetAction(animationName, properties);
        }

        public virtual void Attack()
        {
            // The hit lands on the action's target when it is still within reach.
            GameObject target = GetActionTarget();
            if (target == null || target == gameObject || CharacterProperties == null
                || Vector3.Distance(target.transform.position, transform.position) > CharacterProperties.AttackDistance)
            {
                return;
            }
            // Deals a fixed 1 damage, and only to a PlayerCharacter.
            PlayerCharacter player = target.GetComponent<PlayerCharacter>();
            if (player != null)
            {
                player.TakeDamage(1);
            }
        }

        protected virtual void OnWarn()
        {
        }

        public virtual void OnPoop()
        {
        }

        public virtual void OnFeared()
        {
        }

        public virtual void OnEat()
        {
            // The eaten food is the action's target: it goes, with its particles.
            IsEating = false;
            GameObject food = GetActionTarget();
            if (food != null)
            {
                if (food.TryGetComponent(out Food eaten) && !string.IsNullOrEmpty(eaten.onEatenParticles))
                {
                    ParticleEffectManager.Instance.CreateEffectInWorld(eaten.onEatenParticles, food.transform.position);
                }
                Destroy(food);
            }
        }

        /// <summary>
        /// Returns false when the slot, item or Spell is missing or the cast fails; an item is
        /// consumed only after a successful cast whose spell is consumedOnCast.
        /// </summary>
        bool CastItem(InventorySlot slot, GameObject target)
        {
            Spell spell = slot != null && slot.Item != null ? slot.Item.GetComponent<Spell>() : null;
            if (spell == null || !spell.Cast(target))
            {
                return false;
            }
            if (spell.consumedOnCast)
            {
                InventoryManager.Instance.RemoveQuantityFromSlot(slot, 1);
            }
            return true;
        }

        public virtual void OnCastSelf(InventorySlot slot)
        {
            CastItem(slot, gameObject);
        }

        public virtual void OnCastTarget(InventorySlot slot, GameObject target)
        {
            CastItem(slot, target);
        }

        public virtual void OnUseSelf(InventorySlot slot)
        {
            CastItem(slot, gameObject);
        }

        public virtual void OnPlace(InventorySlot slot)
        {
            if (slot == null || slot.Item == null)
            {
                return;
            }
            GameObject placed = Instantiate(slot.Item.gameObject);
            // Placed half a unit ahead along the facing direction; any Spell on it is cast on this
            // character, and one item is taken from the slot whether or not the spell succeeds.
            placed.transform.position = transform.position + CurrentFacingDir.normalized * 0.5f;
            Spell spell = placed.GetComponent<Spell>();
            if (spell != null)
            {
                spell.Cast(gameObject);
            }
            InventoryManager.Instance.RemoveQuantityFromSlot(slot, 1);
        }

        public virtual void OnThrow(InventorySlot slot, GameObject target = null)
        {
            if (slot == null || slot.Item == null)
            {
                return;
            }
            GameObject thrown = Instantiate(slot.Item.gameObject);
            // A Throwable is added when the item has none; the throw aims at the target when
            // given, otherwise along the current facing, and starts half a unit above the
            // character.
            Throwable throwable = thrown.GetComponent<Throwable>() ?? thrown.AddComponent<Throwable>();
            Vector3 direction = target != null ? (target.transform.position - transform.position).normalized : CurrentFacingDir;
            throwable.Throw(direction, transform.position + Vector3.up * 0.5f, CharacterProperties.ThrowStrength);
            InventoryManager.Instance.RemoveQuantityFromSlot(slot, 1);
        }

        /// <summary>
        /// Waking only clears the flag; falling asleep also stops the action and the path.
        /// </summary>
        public virtual void SetSleep(bool sleep)
        {
            IsSleeping = sleep;
            if (sleep)
            {
                AnimationController?.StopAction();
                StopMovement();
            }
        }

        public virtual void SetHidden(bool isHidden)
        {
            IsHidden = isHidden;
            if (isHidden)
            {
                StopMovement();
            }
        }

        /// <summary>
        /// OnFeared fires only when the character goes from not feared to feared; a null source
        /// ends the fear.
        /// </summary>
        public void SetRunawaySource(Transform source)
        {
            bool wasFeared = IsFeared;
            RunAwaySource = source;
            IsFeared = source != null;
            if (IsFeared && !wasFeared)
            {
                OnFeared();
            }
        }

        /// <summary>
        /// Ignored once a death is pending or done. Skipping the animation calls
        /// InstantDeath(false), which also hides the death particles.
        /// </summary>
        public void SetToDie(bool dropLoot = true, bool playDeathAnimation = true)
        {
            if (setToDie || dead)
            {
                return;
            }
            dropLootOnDeath = dropLoot;
            if (playDeathAnimation)
            {
                StartDie();
            }
            else
            {
                InstantDeath(false);
            }
        }

        public void InstantDeath(bool showParticles)
        {
            showDeathParticles = showParticles;
            setToDie = IsDying = true;
            // Die runs in this same call, so the object is gone at the end of the frame.
            Die();
        }

        protected virtual void StartDie()
        {
            setToDie = IsDying = true;
            // Clearing these lets UpdateRootAnimation's priority fall to death.
            IsSleeping = IsHidden = IsRunning = IsEating = IsFeared = IsHostile = IsSeekingFood = IsFollowing = false;
            InterruptAnimation();
            // InterruptAnimation has just set this flag, and resetting it keeps the stopped action
            // from swallowing a later spine event.
            animationInterrupted = false;
            StopMovement();
        }

        /// <summary>
        /// Runs once: it fires Event_OnDeath, then shows particles and drops loot where allowed,
        /// and last destroys the object.
        /// </summary>
        protected virtual void Die()
        {
            if (dead)
            {
                return;
            }
            dead = true;
            Event_OnDeath.Run();
            if (showDeathParticles && !string.IsNullOrEmpty(deathParticles))
            {
                ParticleEffectManager.Instance.CreateEffectInWorld(deathParticles, transform.position);
            }
            if (dropLootOnDeath && TryGetComponent(out Loot loot))
            {
                LootManager.Instance.Drop(transform.position, loot, gameObject);
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// TargetMoveDir is always cleared, but the path only when the agent is active on the
        /// NavMesh.
        /// </summary>
        public void StopMovement()
        {
            TargetMoveDir = Vector3.zero;
            if (NavMeshAgent != null && NavMeshAgent.enabled && NavMeshAgent.isOnNavMesh)
            {
                NavMeshAgent.ResetPath();
                NavMeshAgent.velocity = Vector3.zero;
            }
        }

        public void SetAgentSpeed(float speed)
        {
            agentSpeed = speed;
            if (NavMeshAgent != null)
            {
                NavMeshAgent.speed = speed * movementMultiplier;
            }
        }

        /// <summary>
        /// HandleSpineEvent ignores the next spine event after this.
        /// </summary>
        public void InterruptAnimation()
        {
            animationInterrupted = true;
            AnimationController?.StopAction();
        }

        /// <summary>
        /// True while any action is playing.
        /// </summary>
        public bool IsInTransitionAnimation()
        {
            return AnimationController != null && !string.IsNullOrEmpty(AnimationController.CurrentAction);
        }

        /// <summary>
        /// True when the ramp time is zero or no ramp direction is stored yet; a TargetMoveDir of
        /// (1,0,0) against a stored (-1,0,0) gives a dot of -1 and so false.
        /// </summary>
        public bool GetRampDirection()
        {
            // Ramps up unless turning against the last ramped-up direction, which first ramps down to a stop.
            return movementRampTime <= 0f || lastRampUpCurrentMoveDir.sqrMagnitude < 0.0001f || Vector3.Dot(TargetMoveDir, lastRampUpCurrentMoveDir) >= 0f;
        }

        public FootstepData GetFootstepData()
        {
            // The ray starts half a unit above the character, and a hit counts only within 2 units
            // of that start, which is 1.5 below the feet.
            return Physics.Raycast(new Ray(transform.position + Vector3.up * 0.5f, Vector3.down), out RaycastHit hit) && hit.distance < 2f
                ? hit.collider.GetComponent<FootstepData>() : null;
        }

        public void FootStepEffect(FootstepData data, string bone)
        {
            // Falls back to "walk_dust" without data; an effect plays only if
            // Engine.ParticleEffects has it, and an empty bone becomes null.
            string effect = data != null ? data.ParticleEffect : "walk_dust";
            if (!string.IsNullOrEmpty(effect) && Engine.ParticleEffects.ContainsKey(effect))
            {
                ParticleEffectManager.Instance.CreateEffect(gameObject, effect, string.IsNullOrEmpty(bone) ? null : bone);
            }
        }
    }

    /// <summary>
    /// At Start, KnownAreas is replaced with a new empty list.
    /// </summary>
    public class Villager : Character
    {
        public List<Area> KnownAreas;

        protected override void SetKnownAreas()
        {
            KnownAreas = new List<Area>();
        }
    }

    /// <summary>
    /// Adds nothing to Character.
    /// </summary>
    public class MarketPig : Character
    {
    }
}
