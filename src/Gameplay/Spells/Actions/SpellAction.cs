/*
 * Base component for spell behaviours, and it needs a Spell on the same object. Execute applies
 * the configured SpellEffect to the effector, spawns a cast particle, posts an audio event from
 * the player and can shake the camera. Subclasses usually call it first and then add their own
 * logic. Unity trigger messages are forwarded to virtual area hooks, and subclasses can use
 * OnAreaEffectValidation to ignore them once the action is Dropped.
 */
using System;
using UnityEngine;

namespace Wytchwood
{
	[RequireComponent(typeof(Spell))]
    public class SpellAction : MonoBehaviour
    {
		public SpellEffectProperties spellEffectProperty;
		public ParticleEffectSettings ExecuteParticleEffectCast;
		public ParticleEffectSettings ExecuteParticleEffectTarget;

        /// <summary>
        /// -1 means no shake. Values 0 to 4 are cast directly to CameraShakeSize.
        /// </summary>
        [Range(-1, 4)]
        public int shakeAmount = -1;

		[HideInInspector] public Type spellEffectType;
		[HideInInspector] public bool Dropped;
        public string AKEventName;


        public virtual bool CanExecute()
        {            
            return true;
        }

		
		public virtual bool Execute(GameObject effector = null)
		{
            Debug.Log("Spell Action: " + this.name + " on " + effector, this);

			if (spellEffectProperty != null)
			{
				// The effect type is resolved from the enum value's name. For example, a value
				// named Foo becomes "Wytchwood.Foo". Type.GetType returns null if no such type
				// exists.
				string s = "Wytchwood." + spellEffectProperty.spellProperties.effectToApply;
				spellEffectType = Type.GetType(s);
				if (effector != null && spellEffectProperty.spellProperties.effectToApply != SpellEffects.None)
				{
					SpellEffect spellEffect = effector.GetComponent(spellEffectType) as SpellEffect;
					
					// An existing effect of the same type is reset rather than stacked. The effect
					// is activated only when it is newly added.
					if(spellEffect != null)
					{
						spellEffect.Reset();
					}
					else
					{
						spellEffect = effector.AddComponent(spellEffectType) as SpellEffect;

						// A newly added effect is not activated when the effector holds Food.
						if (!effector.GetComponent<Food>())
						{
							spellEffect.ActivateSpell(spellEffectProperty, gameObject);
						}
					}
				}
			}

			if(ExecuteParticleEffectCast != null)
            {
                MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(effector, ExecuteParticleEffectCast.gameObject.name);
            }

			// Audio is posted from the player object, whatever the effector is.
			if (!string.IsNullOrEmpty(AKEventName))
			{
				WytchAudio.PostEvent(AKEventName,Player.Instance.gameObject);
			}
			
			if(shakeAmount > -1)
			{
				Engine.Instance.Event_CameraShake.Run((CameraShakeSize)shakeAmount);
			}

			return true;
		}

		/// <summary>
		/// This variant only attaches the effect type, without resetting or activating it. Its cast
		/// particle goes on the player rather than on the effector.
		/// </summary>
		public virtual void ExecuteOn(GameObject caster = null, GameObject effector = null)
		{
			if (spellEffectProperty != null)
			{
				string s = "Wytchwood." + spellEffectProperty.spellProperties.effectToApply;
				spellEffectType = Type.GetType(s);
				if (effector != null && spellEffectProperty.spellProperties.effectToApply != SpellEffects.None)
				{
					effector.AddComponent(spellEffectType);
				}
			}

			if (ExecuteParticleEffectCast != null)
				MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(Player.Instance.gameObject, ExecuteParticleEffectCast.gameObject.name);
		}

        public virtual void OnAreaEffectStay(Collider collider) { }
        public virtual void OnAreaEffectEnter(Collider collider) { }
        public virtual void OnAreaEffectExit(Collider collider) { }
        /// <summary>
        /// Unity's trigger messages are routed to the virtual hooks, so subclasses only override
        /// the hooks.
        /// </summary>
        void OnTriggerEnter(Collider c) => OnAreaEffectEnter(c);
        void OnTriggerStay(Collider c) => OnAreaEffectStay(c);
        void OnTriggerExit(Collider c) => OnAreaEffectExit(c);

        /// <summary>
        /// Dropped actions ignore all area callbacks that check this.
        /// </summary>
        protected bool OnAreaEffectValidation(){
            if (Dropped) return false;

            return true;
        }
    }
}
