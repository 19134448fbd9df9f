/*
 * A Character that starts asleep, wakes through Discover, and can be set on fire or hidden by
 * behaviour-state calls. Each animation update picks one Spine root animation from a fixed
 * priority of states. Burning and hiding both stop the NavMeshAgent from moving the transform, and
 * catching fire drops this object's loot.
 */
using System;
using System.Collections;
using Spine;
using UnityEngine;
using Wytchwood;

public class Dryad : Character, IFlammable
{
	public bool IsOnFire { get; set; }

	protected override IEnumerator Start()
	{
		yield return base.Start();
		// Sleeping is set only after base Start finishes, so the dryad stays asleep until
		// Discover(true) or SetOnFire(true).
		base.IsSleeping = true;
		yield break;
	}

	public void Discover(bool discovered)
	{
		base.IsSleeping = !discovered;
	}

	public override Func<bool> GetStateParticlePlayConditions(StateParticleEffectEntry entry)
	{
		if (entry.State == "IsOnFire")
		{
			// The lambda reads IsOnFire each time it is called, so the particle condition follows
			// later changes; invert flips the result.
			return () => entry.invert ? (!this.IsOnFire) : this.IsOnFire;
		}
		return base.GetStateParticlePlayConditions(entry);
	}

	protected override void SetOrientationBones()
	{
		this.AnimationController.AddOrientationBone("body");
	}

	/// <summary>
	/// Checks run in order death, onFire, sleep, hidden, recover, idle, run or walk, and the first
	/// true state wins, so fire overrides sleep.
	/// </summary>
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
				// If SetRoot did not leave the root at death, Die is called at once; otherwise
				// movement stops while the death root plays.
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
		else if (this.IsOnFire)
		{
			if (currentRoot != "onFire")
			{
				this.AnimationController.SetRoot("onFire", false);
			}
		}
		else if (base.IsSleeping)
		{
			if (currentRoot != "sleep")
			{
				this.AnimationController.SetRoot("sleep", false);
			}
		}
		else if (base.IsHidden)
		{
			if (currentRoot != "hidden")
			{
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
			// Only walk is time-scaled. Example: agent velocity 1.5 and speed 3 give normSpeed
			// 0.5, and the curve value at 0.5 times WalkAnimationSpeed becomes the track's
			// TimeScale.
			float normSpeed = Mathf.Clamp01(this.NavMeshAgent.velocity.magnitude / this.NavMeshAgent.speed);
			TrackEntry track = this.AnimationController.GetTrack(AnimationType.Root);
			float speedMod = this.CharacterProperties.WalkSpeedCurve.Evaluate(normSpeed);
			track.TimeScale = speedMod * this.CharacterProperties.WalkAnimationSpeed;
		}
	}

	protected override void SetupAnimations()
	{
		base.SetupAnimations();
		this.AnimationController.SetFootstepBone(0, 0, "footstep_left");
		this.AnimationController.SetFootstepBone(1, 0, "footstep_right");
	}

	protected override void HandleSpineEvent(TrackEntry entry, Spine.Event e)
	{
		if (e.Data.name.Equals("attack"))
		{
			WytchAudio.PostEvent("Play_sfx_3d_creature_attack", base.gameObject, false);
		}
		base.HandleSpineEvent(entry, e);
	}

	[BehaviorCharacterState]
	public void SetOnFire(bool isOnFire)
	{
		if (isOnFire)
		{
			// The current action is stopped and sleep cleared. Loot drops only when IsOnFire
			// changes from false to true, so repeated calls do not drop it again.
			this.AnimationController.StopAction();
			base.IsSleeping = false;
			if (!this.IsOnFire)
			{
				this.IsOnFire = true;
				this.OnIsOnFire();
			}
			this.NavMeshAgent.updatePosition = false;
			return;
		}
		this.IsOnFire = false;
		this.NavMeshAgent.updatePosition = true;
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

	public void OnIsOnFire()
	{
		LootManager.Instance.Drop(base.transform.position, base.GetComponent<Loot>(), base.gameObject, false, true);
	}
}
