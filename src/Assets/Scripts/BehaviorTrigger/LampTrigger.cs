/*
 * Each frame, fires the behavior while the player entity is within Range of the owner, carries one
 * of the configured keywords, holds at least one firefly lantern and has its light brighter than
 * the passive level; otherwise it undoes the trigger. Initialize turns the keyword names into
 * keywords and sizes a reusable collider buffer. Update fills that buffer with a non-allocating
 * sphere query filtered by the keywords' layer mask.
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
    public class LampTrigger : BehaviorTrigger 
    {
        public List<string> EntityKeywordNames = new List<string>();       
        public float Range = 10f;
        private List<KeyWord> entityKeywords;

        /// <summary>
        /// The overlap query fills at most this many colliders per frame, set by MaxTrackResults.
        /// </summary>
        private Collider[] colliderResults;

        public override void Initialize(Behavior behavior)
        {
            base.Initialize(behavior);

            colliderResults = new Collider[Engine.Instance.CharacterAISettings.MaxTrackResults];
            entityKeywords = KeyWordE.ToKeyWordList(EntityKeywordNames);
        }

        public override void Update()
        {          
            // Update before Initialize has no keywords or buffer to query with.
            if (entityKeywords == null)
            {
                return;
            }

            int count = 0;
            count = Physics.OverlapSphereNonAlloc(behavior.Owner.transform.position, Range, colliderResults, KeyWordE.ToLayerMask(entityKeywords));

            for (int i = 0; i < count; i++)
            {
                Entity target = colliderResults[i].GetComponent<Entity>();
                if (target == Player.Instance.PlayerEntity )
                {
                    foreach (KeyWord keyword in entityKeywords)
                    {
                        // Keywords the player lacks are skipped; the lantern and light check runs
                        // once for each keyword the player has, with the same result each time.
                        if (!KeywordFunctions.ContainsKeyword(target.Keywords, keyword))
                        {
                            continue;
                        }

                        if (InventoryManager.Instance.GetItemCountByName(Player.Instance.Character.Inventory, Engine.Instance.SpecialItems.FireflyLantern.name, false) > 0
                            && Player.Instance.PlayerLight.intensity > Engine.Instance.PlayerSettings.PlayerLightPassiveIntensity)
                        {
                            // We've found a valid entity. 
                            OnEvent_Trigger();
                            return;
                        }
                    }
                }
            }

            // When no valid keyword characters have been found, disable firefly behavior 
            OnEvent_UndoTrigger();
        }

        protected override string GetHelpBoxText()
        {
            return "The behavior will be triggered while any of the Keyword Entities is within range of this Entity.";
        }
    }
}
