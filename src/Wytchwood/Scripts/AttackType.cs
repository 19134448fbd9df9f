/*
 * Attaches or refreshes a spell-effect component on a target and can shake the camera. StartAttack
 * looks up the effect class by name from SpellEffectProperties, resets an existing component of
 * that class instead of adding a second one, and otherwise adds one and activates it with this
 * attacker's object.
 */
using System;
using MBEvents;
using UnityEngine;
using Wytchwood;

public abstract class AttackType : MonoBehaviour
{
	public virtual void StartAttack(GameObject effector)
	{
		if (effector != null && this.SpellEffectProperties != null && this.SpellEffectProperties.spellProperties.effectToApply != SpellEffects.None)
		{
			string str = "Wytchwood.";
			var effectToApply = this.SpellEffectProperties.spellProperties.effectToApply;
			// The class is looked up by namespace plus enum name, so each SpellEffects value needs
			// a matching class in the Wytchwood namespace.
			this.spellEffectType = Type.GetType(str + effectToApply.ToString());
			SpellEffect spellEffect = effector.GetComponent(this.spellEffectType) as SpellEffect;
			if (spellEffect != null)
			{
				spellEffect.Reset();
				return;
			}
			spellEffect = (effector.AddComponent(this.spellEffectType) as SpellEffect);
			spellEffect.ActivateSpell(this.SpellEffectProperties, base.gameObject);
		}
	}

	public void DoScreenShake()
	{
		// -1 means no shake; 0 to 4 are cast straight to CameraShakeSize.
		if (this.shakeAmount > -1)
		{
			Engine.Instance.Event_CameraShake.Run((CameraShakeSize)this.shakeAmount);
		}
	}

	public SpellEffectProperties SpellEffectProperties;

	private Type spellEffectType;

	[Range(-1f, 4f)]
	public int shakeAmount = -1;
}
