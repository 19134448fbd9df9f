/*
 * Heals the player who uses the item by HealthToAdd. If the effector is missing, has no
 * PlayerCharacter or is already at full health, it returns false. At full health it also shows a
 * bark first.
 */
using UnityEngine;

namespace Wytchwood
{
    public class HealingPotionAction : SpellAction
    {
        public ParticleEffectSettings actionParticle;
        public int HealthToAdd = 1;
        public BarkEntry cannotHealBark;

        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            if (effector == null) return false;

            PlayerCharacter playerCharacter = effector.GetComponent<PlayerCharacter>();
            if (playerCharacter == null) return false;
            
            
            
            if (playerCharacter.Health.IsAtMax())
            {
                    UIGame.Instance.Event_AddBark.Run(cannotHealBark, Player.Instance.gameObject, true);
                return false;
            }
            
            playerCharacter.AddHealth(HealthToAdd);

            if (actionParticle != null)
            {

                // The loop flags are changed on the actionParticle object's own particle systems
                // before the effect is spawned by name. MainModule is a struct, but its setters
                // write straight to the particle system.
                foreach(var ps in actionParticle.transform.GetComponentsInChildren<ParticleSystem>())
                {
                    var psmain = ps.main;
                    psmain.loop = false;
                }
                

                MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(Player.Instance.gameObject, actionParticle.gameObject.name);
            }
            return true;
        }
    }
}
