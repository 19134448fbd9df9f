/*
 * A Character that starts hidden and is revealed by Discover. Each animation update picks a Spine
 * root from the priority death, incapacitated, hidden, recover, idle, then run or walk. Entering
 * hidden plays a hide action at once, with no wait for transitions, and leaving it plays no unhide
 * action. Hidden and incapacitated states stop the NavMeshAgent from moving the transform.
 */
using System.Collections;
using Spine;
using UnityEngine;
using Wytchwood;

public class PumpkinJack : Character, IIncapacitatable
{
	public bool IsIncapacitated { get; set; }

	protected override IEnumerator Start()
	{
		yield return base.Start();
		// Hidden is set after base Start finishes, so the character begins in the hidden root
		// until Discover or SetHidden(false).
		base.IsHidden = true;
		yield break;
	}

	/// <summary>
	/// Only clears the flag. The NavMeshAgent's updatePosition stays as it was, unlike in
	/// SetHidden(false).
	/// </summary>
	public void Discover()
	{
		if (base.IsHidden)
		{
			base.IsHidden = false;
		}
	}

	protected override void UpdateRootAnimation()
	{
		if (this.AnimationController == null)
		{
			return;
		}
		if (this.CustomAnimations)
		{
			return;
		}
		string currentRoot = this.AnimationController.CurrentRoot;
		float velocity = (this.NavMeshAgent != null) ? (this.NavMeshAgent.velocity.magnitude * this.movementMultiplier) : 0f;
		if (this.setToDie)
		{
			if (currentRoot != "death")
			{
				this.AnimationController.SetRoot("death", false);
				if (this.AnimationController.CurrentRoot == "death")
				{
					base.StopMovement();
				}
				else
				{
					this.Die();
				}
			}
		}
		else if (this.IsIncapacitated)
		{
			if (currentRoot != "incapacitated")
			{
				this.AnimationController.SetRoot("incapacitated", false);
			}
		}
		else if (base.IsHidden)
		{
			if (currentRoot != "hidden")
			{
				// The hide action is started before the root changes, and the return to other
				// roots plays no matching action.
				base.SetAction("hide", new object[0]);
				this.AnimationController.SetRoot("hidden", false);
			}
		}
		else if (this.IsRecovering)
		{
			if (currentRoot != "recover")
			{
				this.AnimationController.SetRoot("recover", false);
			}
		}
		else if (velocity <= 0.001f)
		{
			if (currentRoot != "idle")
			{
				this.AnimationController.SetRoot("idle", false);
			}
		}
		else if (velocity > 0f && !this.NoMoveAnimations)
		{
			if (base.IsRunning)
			{
				if (currentRoot != "run")
				{
					this.AnimationController.SetRoot("run", false);
				}
			}
			else if (currentRoot != "walk")
			{
				this.AnimationController.SetRoot("walk", false);
			}
		}
		if (this.AnimationController.CurrentRoot == "walk")
		{
			// Only walk is time-scaled: normSpeed is velocity over agent speed, clamped to 0..1,
			// then mapped through WalkSpeedCurve and multiplied by WalkAnimationSpeed.
			float normSpeed = Mathf.Clamp01(this.NavMeshAgent.velocity.magnitude / this.NavMeshAgent.speed);
			TrackEntry track = this.AnimationController.GetTrack(AnimationType.Root);
			float speedMod = this.CharacterProperties.WalkSpeedCurve.Evaluate(normSpeed);
			track.TimeScale = speedMod * this.CharacterProperties.WalkAnimationSpeed;
		}
	}

	[BehaviorCharacterState]
	public override void SetHidden(bool isHidden)
	{
		if (isHidden)
		{
			base.IsHidden = true;
			this.NavMeshAgent.updatePosition = false;
			return;
		}
		base.IsHidden = false;
		this.NavMeshAgent.updatePosition = true;
	}

	[BehaviorCharacterState]
	public void SetIncapacitated(bool isIncapacitated)
	{
		if (isIncapacitated)
		{
			// The action stops before the flag is set, so the next update can switch to the
			// incapacitated root.
			this.AnimationController.StopAction();
			this.IsIncapacitated = true;
			this.NavMeshAgent.updatePosition = false;
			return;
		}
		this.IsIncapacitated = false;
		this.NavMeshAgent.updatePosition = true;
	}

	public void OnIncapacitated()
	{
	}
}
