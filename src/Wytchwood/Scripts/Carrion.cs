/*
 * Controls an incapacitatable character. It switches between a normal idle and a burst idle, and
 * stops its NavMeshAgent from moving the transform while it is incapacitated. It reacts to Spine
 * events by spawning particles, dropping loot on the burst event and posting audio events.
 */
using System;
using Spine;
using UnityEngine;
using Wytchwood;

public class Carrion : Character, IIncapacitatable
{
	private Loot loot;

	public bool IsIncapacitated { get; set; }

	protected override void Awake()
	{
		base.Awake();
		this.loot = base.GetComponent<Loot>();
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
		if (this.IsIncapacitated)
		{
			if (currentRoot != "idle_bursted")
			{
				// Burst plays once, only on the change into idle_bursted.
				base.SetAction("burst", new object[0]);
				this.AnimationController.SetRoot("idle_bursted", false);
				return;
			}
		}
		else if (currentRoot != "idle")
		{
			this.AnimationController.SetRoot("idle", false);
		}
	}

	protected override void HandleSpineEvent(TrackEntry entry, Spine.Event e)
	{
		// Each of these flags makes the handler ignore one event, then clears itself.
		if (this.animationInterrupted)
		{
			this.animationInterrupted = false;
			Debug.Log("Anim Interrupted");
			return;
		}
		// Here e.String gives the effect, and the event name minus the prefix gives the bone, so
		// pfx_head spawns at head.
		if (!string.IsNullOrEmpty(e.String) && e.Data.Name.StartsWith("pfx_"))
		{
			string name = e.Data.Name.Replace("pfx_", "");
			ParticleEffectManager.Instance.CreateEffect(base.gameObject, e.String, name, null, false);
			return;
		}
		if (this.spineEventHandled)
		{
			this.spineEventHandled = false;
			return;
		}
		if (e.Data.Name == "burst" && this.loot)
		{
			LootManager.Instance.Drop(base.transform.position, this.loot, base.gameObject, false, false);
			// After the loot drops, interaction on the entity is turned off.
			base.GetComponent<DoEventOnInteractWithThisEntity>().DisableInteraction = true;
		}
		if (e.Data.name == "wwise_event")
		{
			WytchAudio.PostEvent(e.String, base.gameObject, false);
		}
	}

	[BehaviorCharacterState]
	public void SetIncapacitated(bool isIncapacitated)
	{
		if (isIncapacitated)
		{
			this.IsIncapacitated = true;
			// The agent keeps planning a path but no longer writes the transform's position.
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
