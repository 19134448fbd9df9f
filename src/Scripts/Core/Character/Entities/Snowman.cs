/*
 * Drives a freezable character, choosing its root animation each update: death first, then sleep,
 * then idle or walk by agent speed. Attacks are set to play without blending. SetFrozen halts
 * movement by zeroing movementMultiplier and pausing agent position updates.
 */
namespace Wytchwood
{
	public class Snowman : Character, IFreezable
	{
		public bool IsFrozen
		{
			get;
			set;
		}

		protected override void SetupAnimations()
		{
			base.SetupAnimations();

			// NO BLEND ATTACKS
			AnimationController.AddNoMixingAnimation("attack");

			// SETUP FOOTSTEP BONES FOR WALK ANIMATIONS
			AnimationController.SetFootstepBone(0, 0, "footstep_left");
			AnimationController.SetFootstepBone(1, 0, "footstep_right");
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

			float velocity = NavMeshAgent != null ? NavMeshAgent.velocity.magnitude * movementMultiplier : 0;

			if (setToDie)
			{
				if (currentRoot != "death")
				{
					AnimationController.SetRoot("death");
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
			else if (IsSleeping)
			{
				if (currentRoot != "sleep")
				{
					// WAIT FOR UNHIDE TRANSITION BEFORE CHANGING MOTION STATE
					if (IsInTransitionAnimation())
					{
						return;
					}

					SetAction("hide");
					AnimationController.SetRoot("sleep");
				}
			}
			else if (velocity <= 0.001f)
			{
				if (currentRoot != "idle")
				{
					if (currentRoot == "sleep")
					{
						// WAIT FOR UNHIDE TRANSITION BEFORE CHANGING MOTION STATE
						if (IsInTransitionAnimation())
						{
							return;
						}

						SetAction("unhide");
					}
					AnimationController.SetRoot("idle");
				}
			}
			else if (currentRoot != "walk")
			{
				if (currentRoot == "sleep")
				{
					// WAIT FOR UNHIDE TRANSITION BEFORE CHANGING MOTION STATE
					if (IsInTransitionAnimation())
					{
						return;
					}

					SetAction("unhide");
				}
				AnimationController.SetRoot("walk");
			}
		}

		/// <summary>
		/// Core methods for Frozenable objects
		/// </summary>
		/// <param name="isFrozen"></param>
		[BehaviorCharacterState]
		public void SetFrozen(bool isFrozen)
		{
			if (isFrozen)
			{
				// Freezing clears sleep. The zero multiplier makes the measured velocity zero, so
				// UpdateRootAnimation picks idle unless the character is dying.
				IsSleeping = false;
				IsFrozen = true;
				this.movementMultiplier = 0f;
				this.NavMeshAgent.updatePosition = false;
			}
			else
			{
				IsFrozen = false;
				// Unfreezing sets the multiplier to 1, not to any earlier value.
				this.movementMultiplier = 1f;
				this.NavMeshAgent.updatePosition = true;
			}
		}
	}
}
