/*
 * Base component for timed effects placed on a game object: once it is added, ActivateSpell loads
 * the duration and properties, SpellAwake plays the start bark, particles and audio, and Update
 * counts elapsed time until OnEffectEnd destroys the component. Subclasses override SpellAwake to
 * apply their change to the host, and override OnEffectEnd or RemoveSpell to undo it, calling the
 * base last so the component is destroyed only after cleanup. Two static events report each effect
 * as its component is enabled and as it is destroyed, so listeners can track which effects exist.
 * Reset restarts the countdown without running SpellAwake again.
 */
using DG.Tweening;
using UnityEngine;
using MBEvents;

namespace Wytchwood
{
    public class SpellEffect : MonoBehaviour
    {
        /// <summary>
        /// Raised from OnEnable, which fires as soon as the component is added, so listeners see
        /// the effect before ActivateSpell has set its properties or its activated flag.
        /// </summary>
        public static MBEvent<SpellEffect> Event_EffectAdded { get; } = new MBEvent<SpellEffect>();
        public static MBEvent<SpellEffect> Event_EffectRemoved { get; } = new MBEvent<SpellEffect>();

        public bool activated;
        [HideInInspector]
        public float elapsed;
        public GameObject spellSource;
        public SpellEffectPropertiesHolder currentSpellEffectProperties;
        public string spellEffectAKEventName;
        /// <summary>
        /// Set to false on the first active Update; no code in this class sets it back to true.
        /// </summary>
        public bool spellReady = true;
        private float duration;

        public bool customSettings = false;

        public bool IsSpellActive => activated;

        /// <summary>
        /// Call SetCustom before ActivateSpell. With customSettings set, ActivateSpell keeps this
        /// duration and does not copy properties from its argument, so currentSpellEffectProperties
        /// must already be assigned.
        /// </summary>
        public virtual void SetCustom(float customDuration, GameObject customEntity)
        {
            customSettings = true;
            duration = customDuration;
        }

        private void OnEnable()
        {
            Event_EffectAdded.Run(this);
        }

        public void ActivateSpell(SpellEffectProperties spellEffectProperties,GameObject source)
        {
            if (!customSettings)
            {
                currentSpellEffectProperties = spellEffectProperties.spellProperties;
                duration = currentSpellEffectProperties.duration;
            }

            spellSource = source;
            
            // SpellAwake runs before activated is set, so overrides still see activated as false,
            // and Update does nothing until this method returns.
            SpellAwake();
            activated = true;
        }

        protected virtual void SpellAwake()
        {
            if (currentSpellEffectProperties.effectBarkEntry != null)
            {
                UIGame.Instance.NPCBarks.AddBark(
                    currentSpellEffectProperties.effectBarkEntry,
                    gameObject);
            }

            if (currentSpellEffectProperties.spellStartParticles)
            {
                ParticleEffectManager.Instance.CreateEffect(gameObject, currentSpellEffectProperties.spellStartParticles.name);
            }

            if (currentSpellEffectProperties.spellStayParticles)
            {
                // The condition passed here turns false once this component is destroyed, because
                // Unity's null comparison treats a destroyed object as null.
                ParticleEffectManager.Instance.CreateReoccurringEffect(gameObject,
                    currentSpellEffectProperties.spellStayParticles.name, () => this != null);
            }

            if (!string.IsNullOrEmpty(spellEffectAKEventName))
            {
                 WytchAudio.PostEvent(spellEffectAKEventName, gameObject);
            }
            
            elapsed = 0f;
        }

        protected virtual void Update()
        {
            if(!activated)
            {
                return;
            }
                
            if(spellReady && activated)
            {
                spellReady = false;
            }
            elapsed += Time.deltaTime;

            // Time is scaled game time. With a duration of 3, about 3 seconds of game time pass
            // before the effect ends; a duration of 0 ends it on the first active frame.
            if (elapsed >= duration)
            {
                OnEffectEnd();
            }
        }

        /// <summary>
        /// Setting elapsed back to 0 gives the effect its full duration again, without replaying
        /// the start particles or audio.
        /// </summary>
        public virtual void Reset()
        {
            elapsed = 0f;
        }

        public virtual void OnEffectEnd()
        {
            if (currentSpellEffectProperties.spellEndParticles)
            {
                ParticleEffectManager.Instance.CreateEffect(gameObject,
                    currentSpellEffectProperties.spellEndParticles.name);
            }
            // Only this component is removed, not its game object; OnDestroy then raises the
            // removed event.
            Destroy(this);
        }

        public virtual void RemoveSpell()
        {
            // The base removal plays no end particles, so overrides that must undo changes call
            // OnEffectEnd first.
            activated = false;
            Destroy(this);
        }

        private void OnDestroy()
        {
            Event_EffectRemoved.Run(this);
        }
    }
}
