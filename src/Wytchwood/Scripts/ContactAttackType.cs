/*
 * Shakes the screen and spawns impact particles, then applies the attack only when the effector is
 * within the character's attack distance.
 */
using UnityEngine;
using Wytchwood;

public class ContactAttackType : AttackType
{
	public ParticleEffectSettings impactParticles;

	public string attackPFXbone;

	public override void StartAttack(GameObject effector)
	{
		base.DoScreenShake();
		if (this.impactParticles)
		{
			ParticleEffectManager.Instance.CreateEffect(base.gameObject, this.impactParticles.name, this.attackPFXbone, null, false);
		}
		// The shake and the particles have already played, so an attack out of range still shows
		// them.
		if (Vector3.Distance(effector.transform.position, base.transform.position) > base.GetComponent<Character>().CharacterProperties.AttackDistance)
		{
			return;
		}
		base.StartAttack(effector);
		base.GetComponent<Character>().Attack();
	}
}
