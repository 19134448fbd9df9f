/*
 * Tracks whether a SpellEffect of a chosen concrete type is attached to the owner, or to the
 * player when IsEffectOnWitch is set. It fires the behavior when such an effect is added and
 * undoes it when one is removed. Initialize checks for an effect already present, then subscribes
 * to the global added and removed events; Cleanup unsubscribes under the same SpellEffectType
 * check. Both handlers match on the exact runtime type and on the target object.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Wytchwood
{
    [Serializable]
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public class SpellEffectTrigger : BehaviorTrigger
    {
        /// <summary>
        /// Matched by exact type equality, so subclasses of this type do not count.
        /// </summary>
        public Type SpellEffectType;

        [JsonProperty]
        private int spellEffectIndex = 0;       
        public bool IsEffectOnWitch; // Does the spell effect only exist on the witch? (like numbness)

        public override void Initialize(Behavior behavior)
        {
            base.Initialize(behavior);

            if (SpellEffectType != null)
            {
                // Check if SpellEffect already exists, and is in effect
                SpellEffect effect = behavior.Owner.GetComponent<SpellEffect>() ?? Player.Instance.GetComponent<SpellEffect>();
                if (effect != null)
                {
                    OnSpellEffectAdded(effect);
                }

                // Subscribing after the initial check means an effect present at start is handled
                // only by the direct call above.
                SpellEffect.Event_EffectAdded.AddListener(OnSpellEffectAdded);
                SpellEffect.Event_EffectRemoved.AddListener(OnSpellEffectRemoved);
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            if (SpellEffectType != null)
            {
                SpellEffect.Event_EffectAdded.RemoveListener(OnSpellEffectAdded);
                SpellEffect.Event_EffectRemoved.RemoveListener(OnSpellEffectRemoved);
            }
          
        }

        private void OnSpellEffectAdded(SpellEffect spellEffect)
        {
            // The witch flag decides which object the effect must be attached to.
            if (IsEffectOnWitch)
            {
                if (spellEffect.gameObject == Player.Instance.gameObject && spellEffect.GetType() == SpellEffectType)
                {
                    OnEvent_Trigger();
                }
            }
            else
            {
                if (spellEffect.gameObject == behavior.Owner && spellEffect.GetType() == SpellEffectType)
                {
                    OnEvent_Trigger();
                }
            }          
        }

        private void OnSpellEffectRemoved(SpellEffect spellEffect)
        {
            // Undo requires the same target object and exact type as the add path.
            if (IsEffectOnWitch)
            {
                if (spellEffect.gameObject == Player.Instance.gameObject && spellEffect.GetType() == SpellEffectType)
                {
                    OnEvent_UndoTrigger();
                }
            }
            else
            {
                if (spellEffect.gameObject == behavior.Owner && spellEffect.GetType() == SpellEffectType)
                {
                    OnEvent_UndoTrigger();
                }
            }           
        }      

        protected override string GetHelpBoxText()
        {
            return "The behavior will be triggered while the named Spell Effect Component is attached to the entity (or the Witch if toggled).";
        }
    }

}
