/*
 * Fires the behavior when a chosen spell is cast, optionally only if the player is inside a named
 * area and within a set distance of the owner. OnEnable resolves the Spell component from a prefab
 * found by Guid. Initialize subscribes OnSpellCast to that spell's cast event and Cleanup
 * unsubscribes, both only when a spell was resolved. Nothing here undoes the trigger.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Wytchwood
{
    [Serializable]
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public class SpellCastTrigger : BehaviorTrigger
    {
        [JsonIgnore]
        public Spell Spell;
        [Obsolete("Not used, but leaving in for now")]
        public string SpellPrefabPath;
        public string SpellPrefabGuid;

        /// <summary>
        /// An empty value means any area counts.
        /// </summary>
        public string AreaName;

        /// <summary>
        /// Zero or a negative value turns off the distance check.
        /// </summary>
        public float ProximityDistance;

        public override void Initialize(Behavior behavior)
        {
            base.Initialize(behavior);

            if (Spell != null)
            {
                Spell.Event_SpellCast.AddListener(OnSpellCast);
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();

            if (Spell != null)
            {
                Spell.Event_SpellCast.RemoveListener(OnSpellCast);
            }
        }

        public override void OnEnable(Behavior behavior)
        {
            base.OnEnable(behavior);

            if (!string.IsNullOrEmpty(SpellPrefabGuid))
            {
                // new Guid throws if the stored text is not a valid Guid.
                GameObject go = Engine.Instance.FindPrefabByGuid(new Guid(SpellPrefabGuid));
                if (go != null)
                {
                    // Null if the prefab has no Spell component.
                    Spell = go.GetComponent<Spell>();
                }
                else
                {
                    Debug.LogError("Could not find Spell by Guid.");
                }
            }

            if (Spell == null && !string.IsNullOrEmpty(SpellPrefabPath))
            {
                Debug.LogWarning("Could not find Spell by Guid");
            }
               
        }

        private void OnSpellCast(Spell spell)
        {
            bool proximity = true;
            if (ProximityDistance > 0f)
            {
                // Measured between the owner and the player: with ProximityDistance 5, a player 6
                // units away blocks the trigger.
                if (Vector3.Distance(behavior.Owner.transform.position, Player.Instance.transform.position) > ProximityDistance)
                {
                    proximity = false;
                }
            }

            // The spell equality check rejects casts of other spells that arrive through the same
            // event.
            if ((string.IsNullOrEmpty(AreaName) || AreaManager.Instance.IsInArea(AreaName, Player.Instance.gameObject)) && spell == Spell && proximity)
            {
                OnEvent_Trigger();
            }
        }

        protected override string GetHelpBoxText()
        {
            return "The behavior will be triggered when the Spell is cast in the named Area (if given) within the Proximity Distance (if given) of this entity.";
        }
    }
}
