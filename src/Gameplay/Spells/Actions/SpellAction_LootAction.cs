/*
 * Loots the best Loot object near the player whose table is listed in lootTables.
 * GetNearestLootableObject picks it: the player's current target wins outright, then the highest
 * lootPriority, and among equal priorities the closest. Execute then either collects the loot
 * instantly through LootManager.Collect, or plays a pickup and asks LootManager.Drop for items.
 * Looted objects flagged DestroyOnLoot are then destroyed, or killed if they are Characters. A
 * failed drop shows a bark and returns false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public class LootAction : SpellAction
    {
        public List<LootTable> lootTables = new List<LootTable>();
        public float Range = 5f;
        public bool InstantCollection;

        /// <summary>
        /// Copied from the chosen loot on every Execute; it is not kept between calls.
        /// </summary>
        private bool DestroyAfterLoot;

        public override bool CanExecute()
        {
            if (!base.CanExecute()) return false;
            if (GetNearestLootableObject())
                return true;

            return false;
        }

        public override bool Execute(GameObject effector = null)
        {
            base.Execute(effector);

            var lootable = GetNearestLootableObject();
            if (lootable == null) return false;
            // Called before either path runs, including the failure path.
            lootable.SetDisableInteractionLooting();

            DestroyAfterLoot = lootable.DestroyOnLoot;

            if (lootable != null)
            {
                if (InstantCollection)
                {
                    // The destroy flag is also passed to Collect. The object is then removed here
                    // only when that flag is set, and in that case a target effect is spawned at
                    // it.
                    LootManager.Instance.Collect(lootable.transform.position, lootable, lootable.gameObject, DestroyAfterLoot);
                    if (DestroyAfterLoot)
                    {
                        var characterLootable = lootable.GetComponent<Character>();

                        if (characterLootable) characterLootable.SetToDie(false, false);
                        else Destroy(lootable.gameObject);

                        if (ExecuteParticleEffectTarget != null)
                        {
                            MBEvents.MonoBehaviourSingleton<ParticleEffectManager>.Instance.CreateEffect(lootable.gameObject, ExecuteParticleEffectTarget.gameObject.name);
                        }

                        return true;
                    }
                }
                else
                {
                    PlayerCharacter.Instance.StartPickup(lootable.gameObject);

                    // The InventoryItem pickup is optional. The drop below runs either way, with
                    // weakness transfer enabled.
                    var interactable = lootable.GetComponent<InventoryItem>();
                    if (interactable != null)
                        interactable.PickUp(Player.Instance.gameObject);
                    
                        if (LootManager.Instance.Drop(lootable.transform.position, lootable, lootable.gameObject, transferWeakness: true))
                    {
                        if (DestroyAfterLoot)
                        {
                            var characterLootable = lootable.GetComponent<Character>();

                            if (characterLootable) characterLootable.SetToDie(false, true);
                            else Destroy(lootable.gameObject);
                        }
                    }
                    else
                    {
                        BarkEntry bark = lootable.failedLootingBark;
                        // A loot object without its own failure bark gets a fresh one, with
                        // localized text outside English.
                        if (!bark)
                        {
                            bark = new BarkEntry();
                            if (WytchLocalize.IsNotEnglish())
                                bark.barkText = WytchLocalize.TranslateAndAddToTerms("Thats All", "UI", null);
                            else
                                bark.barkText = "\"That's all I'll get for now.\"";
                        }
                        UIGame.Instance.Event_AddBark.Run(bark, Player.Instance.gameObject, true);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Static scratch buffer shared by all instances. Colliders beyond the first 100 in range
        /// are never considered.
        /// </summary>
        private static Collider[] colliderResults = new Collider[100];

        public Loot GetNearestLootableObject()
        {
            Loot newLoot;

            LayerMask entityLayer = LayerMask.GetMask("Entity");

            int numColliders = Physics.OverlapSphereNonAlloc(Player.Instance.transform.position, Range, colliderResults, entityLayer);
            // Starting at -1 means the first loot with priority 0 or higher takes the lead.
            int priority = -1;

            newLoot = null;

            for (var i = 0; i < numColliders; i++)
            {
                var col = colliderResults[i];

                Loot lootSearch = col.gameObject.GetComponentInParent<Loot>();
                if (lootSearch != null)
                {
                    if (lootTables.Contains(lootSearch.LootTable) && lootSearch.Lootable())
                    {
                        // The player's current target is returned immediately, whatever its
                        // priority, but only if its collider is the one hit and it can drop.
                        if (Player.Instance.TargetEntity
                               && Player.Instance.TargetEntity.gameObject == col.gameObject
                               && lootSearch.CanDrop())
                        {
                            newLoot = lootSearch;
                            return newLoot;
                        }

                        if (lootSearch.lootPriority > priority)
                        {
                            newLoot = lootSearch;
                            priority = lootSearch.lootPriority;
                        }
                        else if (lootSearch.lootPriority == priority)
                        {
                            var oldDir = newLoot.transform.position - Player.Instance.transform.position;
                            if (Vector3.SqrMagnitude(col.gameObject.transform.position - Player.Instance.transform.position) <= Vector3.SqrMagnitude(oldDir))
                            {
                                newLoot = lootSearch;
                                priority = lootSearch.lootPriority;
                            }
                        }
                    }
                }

            }
            return newLoot;
        }
    }
}
