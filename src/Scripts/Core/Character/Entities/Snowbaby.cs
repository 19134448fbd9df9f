/*
 * Drives a character that can be incapacitated, choosing its Spine root animation each update in
 * priority order: death, then incapacitated or feared, then hidden while sleeping, then idle or
 * walk by agent speed. Incapacitation pauses the NavMeshAgent's position updates. While walking,
 * the walk track's playback speed follows the agent's normalized speed.
 */
namespace Wytchwood
{
	public class Snowbaby : Character, IIncapacitatable
	{
		#region Properties
		public bool IsIncapacitated { get; set; }
		#endregion

		#region Abstract: IIncapacitatable methods

		/// <summary>
		/// React to taking damage. Always called from our damageable object.
		/// </summary>
		[BehaviorCharacterState]
		public void SetIncapacitated(bool isIncapacitated)
		{
			// With updatePosition off, the NavMeshAgent keeps simulating but stops moving the
			// transform, so the body stays put until released.
			if (isIncapacitated)
			{
				this.IsIncapacitated = true;
				this.NavMeshAgent.updatePosition = false;
			}
			else
			{
				this.IsIncapacitated = false;
				this.NavMeshAgent.updatePosition = true;
			}
		}

		/// <summary>
		/// React to some event caused by the enemy itself, like a DOT event, when incapacitated.
		/// </summary>
		public void OnIncapacitated()
		{
		}
		#endregion


		#region Methods
		protected override void SetupAnimations()
		{
			base.SetupAnimations();

			// SETUP FOOTSTEP BONES FOR WALK ANIMATIONS
			this.AnimationController.SetFootstepBone(0, 0, "footstep_left");
			this.AnimationController.SetFootstepBone(1, 0, "footstep_right");
		}

		public override System.Func<bool> GetStateParticlePlayConditions(StateParticleEffectEntry entry)
		{
			// Handles the "IsFeared" state here, reading IsFeared on every evaluation and flipping
			// it when invert is set; other state names go to the base class.
			if (entry.State == "IsFeared")
				return delegate () { return entry.invert ? !IsFeared : IsFeared; };

			return base.GetStateParticlePlayConditions(entry);
		}

		protected override void UpdateRootAnimation()
		{
			if (AnimationController == null)
			{
				return;
			}

			if (CustomAnimations)
			{
				return;
			}

			string currentRoot = AnimationController.CurrentRoot;

			// This is speed after movementMultiplier; anything at or below 0.001 counts as
			// standing still.
			float velocity = NavMeshAgent != null ? NavMeshAgent.velocity.magnitude * movementMultiplier : 0;

			if (setToDie)
			{
				if (currentRoot != "death")
				{
					AnimationController.SetRoot("death");
					// If the root did not become death, Die runs right away; otherwise movement
					// stops and the death animation plays.
					if (AnimationController.CurrentRoot == "death")
					{
						StopMovement();
					}
					else
					{
						this.Die();
					}

				}
			}
			else if (IsIncapacitated || IsFeared)
			{
				if (currentRoot != "incapacitated")
				{
					AnimationController.SetRoot("incapacitated");
				}
			}
			else if (IsSleeping)
			{
				if (currentRoot != "hidden")
				{
					SetAction("hide");
					AnimationController.SetRoot("hidden");
				}
			}
			else if (velocity <= 0.001f)
			{
				if (currentRoot != "idle")
				{
					// Leaving the hidden root plays the unhide action first; the walk branch below
					// does the same.
					if (currentRoot == "hidden")
					{
						SetAction("unhide");
					}
					AnimationController.SetRoot("idle");
				}
			}
			else if (currentRoot != "walk")
			{
				if (currentRoot == "hidden")
				{
					SetAction("unhide");
				}
				AnimationController.SetRoot("walk");
			}

			if (AnimationController.CurrentRoot == "walk")
			{
				// An agent moving at 1.5 with speed 3 gives 0.5. WalkSpeedCurve maps that to a
				// factor, which is then multiplied by WalkAnimationSpeed for the root track.
				float normSpeed = UnityEngine.Mathf.Clamp01(NavMeshAgent.velocity.magnitude / NavMeshAgent.speed);
				Spine.TrackEntry animTrack = AnimationController.GetTrack(AnimationType.Root);

				float timeScale = CharacterProperties.WalkSpeedCurve.Evaluate(normSpeed);

				animTrack.TimeScale = timeScale * CharacterProperties.WalkAnimationSpeed;
			}
		}

		#endregion
	}
}
