/*
 * Lets the player steer a character directly in place of its AI. Awake disables the other
 * Character components and the utility tree. Start warps the character to the player, switches UI
 * and camera to it and stops the player character moving. Each update reads Rewired input, either
 * following a NavMesh path to the cursor or steering with stick input and ramped velocity. Die and
 * Recall both undo the takeover, add the object's InventoryItem through QuestSpecialEvents and
 * destroy the object; only Die raises Event_OnDeath.
 */
namespace Wytchwood
{
	using MBEvents;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.AI;

	[RequireComponent(typeof(NavMeshAgent))]
	public class RemoteControlledCharacter : Character
	{
		#region Properties
		public Rewired.Player rwPlayer;
		public GameObject deathParticleEffect;

		public Vector3 CurrentMoveDir { get; set; }
		private NavMeshPath navPath;
		#endregion

		private bool usingCursorMovement;
		private bool puppetRemoved;
		private bool setupFinished;




		#region INIT

		protected override void Awake()
		{
			base.Awake();

			// TURN OFF ENEMY AI
			foreach (Character humanoid in this.GetComponents<Character>())
			{
				// This skips itself, so only the other Character scripts on the object stop; Die
				// and Recall turn them back on.
				if (humanoid != this)
				{
					humanoid.enabled = false;

				}
			}

			// THERE'S ALSO A LOT OF OTHER BEHAVIOR...
			var utilityTree = this.GetComponent<BehaviorFramework.UtilityTreeController>();
			if (utilityTree != null)
			{
				utilityTree.enabled = false;
			}


			// Reads input from the first Rewired player.
			rwPlayer = Rewired.ReInput.players.GetPlayer(0);

			navPath = new NavMeshPath();
		}

		protected override IEnumerator Start()
		{
			yield return base.Start();

			var _navMeshAgent = this.GetComponent<NavMeshAgent>();
			// The agent is placed at the player's position with no leftover path, so control
			// starts where the player stands.
			_navMeshAgent.Warp(Player.Instance.transform.position);
			_navMeshAgent.ResetPath();


			UIGame.Instance.EnableRemoteControl();
			MonoBehaviourSingleton<WytchCamera>.Instance.characterToFollow = this.transform;
			PlayerCharacter.Instance.ResetMovement(true);
			PlayerCharacter.Instance.noMovement = true;

			// Until this is set, Die and Recall return without doing anything.
			setupFinished = true;
		}
		#endregion

		protected override void Update()
		{
			base.Update();

			// Input is ignored unless UI focus is on the game.
			if (MonoBehaviourSingleton<UIManager>.Instance.Focus != Focus.GAME) return;

			if (rwPlayer.GetButtonDown(6))
			{
				if (deathParticleEffect) MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(
						gameObject,
						deathParticleEffect.name
						);
				Recall();
			}

			if (rwPlayer.GetButtonDown(50))
			{
				UIGame.Instance.Event_OpenPauseMenu.Run();
			}

			// Holding the button retargets every frame. The ping effect plays only on the first
			// target of each press, because release sets playMovePingOnce back to true.
			if (rwPlayer.GetButtonDown(109) || rwPlayer.GetButton(109))
			{
				usingCursorMovement = true;
				CursorMovement();
			}

			if (rwPlayer.GetButtonUp(109))
			{
				playMovePingOnce = true; // when holding down the movement button, just play the effect once on release
			}

			// Any stick input hands control back to the direct steering in UpdateMovement.
			if (rwPlayer.GetAxis(0) != 0 || rwPlayer.GetAxis(1) != 0)
			{
				usingCursorMovement = false;
			}


			Player.Instance.PlayerInput.UpdateInputInfo();
		}

		bool playMovePingOnce = true;

		void CursorMovement()
		{
			// CURSOR POSITION RAY
			var camera = Camera.main;
			// Projects the cursor onto the horizontal plane through the world origin to get a
			// floor target.
			var ray = camera.ScreenPointToRay((Vector3)CursorManager.GetCursorPosition()); // ray started at screen position
			var floorPlane = new Plane(Vector3.up, Vector3.zero);
			var distance = 0f; // hits floor plane at this distance along ray
			floorPlane.Raycast(ray, out distance); // creates hitPoint
			var hitPoint = ray.GetPoint(distance);

			MoveToTargetPosition(hitPoint, playMovePingOnce);
			if (playMovePingOnce) playMovePingOnce = false;
		}

		void MoveToTargetPosition(Vector3 targetPos, bool playPingEffect = false)
		{
			// CanCalculateTargetPosition supplies the position actually used; if it fails, the
			// agent stops instead.
			if (Player.Instance.CanCalculateTargetPosition(targetPos, out var calculatedPos))
			{
				var movePos = calculatedPos;

				NavMesh.CalculatePath(NavMeshAgent.transform.position, movePos, NavMesh.AllAreas, navPath);
				NavMeshAgent.SetPath(navPath);

				if (playPingEffect)
				{
					MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffectInWorld(
						"moveping",
						position: (NavMeshAgent.destination + Vector3.up * 0.05f)
						);
				}

				NavMeshAgent.isStopped = false;


			}
			else
			{
				Debug.Log("Selected area is too far away from Navmesh");
				NavMeshAgent.isStopped = true;
			}
		}



		protected override void UpdateMovement()
		{
			if (usingCursorMovement)
				return;

			var t_input = new Vector2(
			   rwPlayer.GetAxis(0),
			   rwPlayer.GetAxis(1)
			   );

			var movementStalled = false;

			var isRampingUp = GetRampDirection();


			var charRampTime = CharacterProperties.RampTime;

			// While stalled after a hit, the current direction shrinks to a quarter each frame and
			// the target is zeroed, so the ramp-down branch runs.
			if (this.StallMovementUntil > 0.0f && this.StallMovementUntil > Time.time)
			{
				// Character just got hit and got stalled.
				this.CurrentMoveDir *= 0.25f;
				this.TargetMoveDir = Vector3.zero;
				movementStalled = true;
			}

			if (!movementStalled)
			{
				this.TargetMoveDir = new Vector3(t_input.x, 0, t_input.y);
			}

			// Input above 0.75 magnitude is scaled to full length; smaller input keeps its partial
			// speed.
			if (this.TargetMoveDir.magnitude > 0.75f)
				this.TargetMoveDir.Normalize();

			if ((this.TargetMoveDir.magnitude > 0f) && isRampingUp)
			{
				// Ramp time grows toward RampTime while there is input. For example, with RampTime
				// 0.2 after 0.1 seconds held, MoveRampUpCurve is evaluated at 0.5.
				this.movementRampTime = Mathf.Clamp(this.movementRampTime + Time.deltaTime, 0.0f, charRampTime);

				this.CurrentMoveDir = Vector3.Lerp(Vector3.zero, this.TargetMoveDir, CharacterProperties.MoveRampUpCurve.Evaluate(this.movementRampTime / charRampTime));

				this.lastRampUpCurrentMoveDir = this.CurrentMoveDir;
			}
			else
			{
				// Ramping down the movement speed
				this.movementRampTime = Mathf.Clamp(this.movementRampTime - Time.deltaTime, 0.0f, charRampTime);

				// Without input, ramp time falls and the last ramped-up direction fades through
				// MoveRampDownCurve, so a release eases down from the speed reached.
				this.CurrentMoveDir = Vector3.Lerp(Vector3.zero, this.lastRampUpCurrentMoveDir, CharacterProperties.MoveRampDownCurve.Evaluate(this.movementRampTime / charRampTime));
			}


			// The depth axis is scaled by ZSpeedMultiplier, then velocity is set directly on the
			// agent instead of following a path.
			CurrentMoveDir = new Vector3(CurrentMoveDir.x, CurrentMoveDir.y, (CurrentMoveDir.z * CharacterProperties.ZSpeedMultiplier));
			NavMeshAgent.velocity = this.CurrentMoveDir * NavMeshAgent.speed;

		}

		protected override void Die()
		{
			// puppetRemoved makes teardown run once, and calls before Start finishes are ignored.
			if (puppetRemoved || !setupFinished)
				return;


			puppetRemoved = true;

			if (deathParticleEffect) MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(
					gameObject,
					deathParticleEffect.name
					);

			// TURN ON ENEMY AI
			foreach (Character humanoid in this.GetComponents<Character>())
			{
				if (humanoid != this)
				{
					humanoid.enabled = true;

				}
			}
			// THERE'S ALSO A LOT OF OTHER BEHAVIOR...
			var utilityTree = this.GetComponent<BehaviorFramework.UtilityTreeController>();
			if (utilityTree != null)
			{
				utilityTree.enabled = true;
			}

			UIGame.Instance.DisableRemoteControl();
			MonoBehaviourSingleton<WytchCamera>.Instance.characterToFollow = Player.Instance.transform;

			// Only this path raises Event_OnDeath; Recall does the same cleanup without it.
			Event_OnDeath.Run();

			MonoBehaviourSingleton<Engine>.Instance.QuestSpecialEvents.AddItemToInventory(GetComponent<InventoryItem>());


			PlayerCharacter.Instance.noMovement = false;

			// REMOVE CONTROLLED CHARACTER
			Destroy(gameObject);

		}


		/// <summary>
		/// Ends remote control without a death event; Update calls it when input button 6 is
		/// pressed.
		/// </summary>
		protected void Recall()
		{
			if (puppetRemoved || !setupFinished)
				return;


			puppetRemoved = true;

			if (deathParticleEffect) MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(
					gameObject,
					deathParticleEffect.name
					);

			// TURN ON ENEMY AI
			foreach (Character humanoid in this.GetComponents<Character>())
			{
				if (humanoid != this)
				{
					humanoid.enabled = true;

				}
			}
			// THERE'S ALSO A LOT OF OTHER BEHAVIOR...
			var utilityTree = this.GetComponent<BehaviorFramework.UtilityTreeController>();
			if (utilityTree != null)
			{
				utilityTree.enabled = true;
			}

			UIGame.Instance.DisableRemoteControl();
			MonoBehaviourSingleton<WytchCamera>.Instance.characterToFollow = Player.Instance.transform;


			PlayerCharacter.Instance.noMovement = false;


			MonoBehaviourSingleton<Engine>.Instance.QuestSpecialEvents.AddItemToInventory(GetComponent<InventoryItem>());

			// REMOVE CONTROLLED CHARACTER
			Destroy(gameObject);

		}
	}
}
