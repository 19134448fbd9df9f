/*
 * Each frame, fires the behavior while any live entity carrying one of the configured keywords is
 * within Range of the owner, and undoes it once none are. Initialize converts the keyword names to
 * keywords, caches their layer mask and allocates a reusable collider buffer. Update fills that
 * buffer with a non-allocating sphere query. Characters that are dying, have interaction disabled,
 * or are the dead player are ignored.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    [Serializable]
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public class ProximityTrigger : BehaviorTrigger
    {      
        public List<string> EntityKeywordNames = new List<string>();       
        public float Range = 10f;
        private List<KeyWord> entityKeywords;

        private Collider[] colliderResults;
        /// <summary>
        /// Cached once so that Update does not rebuild the mask every frame.
        /// </summary>
        private LayerMask entityKeywordsMask;

        public override void Initialize(Behavior behavior)
        {
            base.Initialize(behavior);

            colliderResults = new Collider[Engine.Instance.CharacterAISettings.MaxTrackResults];
            entityKeywords = KeyWordE.ToKeyWordList(EntityKeywordNames);
            entityKeywordsMask = KeyWordE.ToLayerMask(entityKeywords);
        }

        public override void Update()
        {          
            if (entityKeywords == null)
            {
                return;
            }

            int count = 0;
            count = Physics.OverlapSphereNonAlloc(behavior.Owner.transform.position, Range, colliderResults, entityKeywordsMask);

            for (int i = 0; i < count; i++)
            {
                Entity target;
                // Colliders without an Entity leave target null and are skipped.
                colliderResults[i].TryGetComponent<Entity>(out target);
                if (target != null)
                {
                    // Only entities that have a Character are filtered here; entities without one
                    // go straight to the keyword check.
                    if (target.Character && (target.Character.IsDying || target.Character.DisableInteraction || (target.Character is PlayerCharacter && PlayerCharacter.Instance.IsDead)))                    
                    {
                        // The character is invalid. Ignore
                        continue;
                    }
                    foreach (KeyWord keyword in entityKeywords)
                    {
                        if (KeywordFunctions.ContainsKeyword(target.Keywords, keyword))
                        {
                            // We've found a valid entity. 
                            OnEvent_Trigger();
                            return;
                        }
                    }
                }
            }

            // When no valid keyword characters have been found, undo the trigger
            if (IsTriggered)
            {
                OnEvent_UndoTrigger();
            }
        }

        protected override string GetHelpBoxText()
        {
            return "The behavior will be triggered while any of the Keyword Entities is within range of this Entity.";
        }
    }
}
