/*
 * Turns a Loot component's table into spawned items scattered around a point, and scatters copies
 * of single objects. Collect and the Loot-based Drop both check the loot's LootDropConditions
 * first, then for each table entry roll a count and a chance and test the entry's conditions
 * before spawning. Collect offers each spawned item to the player through InteractionManager and
 * drops it on the ground only if that fails, while the Loot-based Drop warps, pops or explodes
 * each item. The private DropObject, ExplodeObject and PopObject helpers give each item its own
 * random direction. Other code reaches the manager through the static Instance set in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using Wytchwood.Extensions;

namespace Wytchwood
{
    public class LootManager : MonoBehaviour
    {
        private static LootManager instance;

        public static LootManager Instance => instance;

        /// <summary>
        /// The first LootManager to wake becomes the instance, and later ones never replace it, so
        /// Instance keeps pointing at the first.
        /// </summary>
        private void Awake()
        {
            if(instance == null)
            {
                instance = this;
            }
        }

        /// <summary>
        /// Returns true only if at least one spawned item was picked up through the player
        /// interaction; items that fall back to a ground drop don't set anyDropped, so a table
        /// whose items all land on the ground returns false. subject is passed to each entry
        /// condition and is the object removed when destroyAfterLooting is set.
        /// </summary>
        public bool Collect(Vector3 position, Loot loot, GameObject subject = null, bool destroyAfterLooting = false, bool isInteraction = false)
        {
            LootTable table = loot.LootTable;
            bool anyDropped = false;

            //check if we satisfy the drop conditions of this object
            if(loot.LootDropConditions != null)
            {
                if (!loot.LootDropConditions.MeetsConditions())
                {
                    return false;
                }
            }

            foreach (var entry in table.Entries)
            {
                //check entry conditions
                bool proceed = true;
                // Integer Random.Range excludes its upper bound, so the +1 makes NumToSpawn
                // inclusive: with NumToSpawn 3 the count is 1, 2 or 3.
                int numToDrop = UnityEngine.Random.Range(1, entry.NumToSpawn + 1);

                // A failed chance roll only clears proceed; the entry's conditions below are still
                // evaluated.
                if (!MathE.RandomChance(entry.Chance))
                {
                    proceed = false;
                }

                foreach (var condition in entry.Conditions)
                {
                    //proceed to next entry if any condition is not satisfied
                    if (!condition.MeetsCondition(subject, table, entry, isInteraction))
                    {
                        proceed = false;
                        break;
                    }
                }

                if (proceed)
                {
                    for (int i = 0; i < numToDrop; i++)
                    {
                        GameObject obj = GameObject.Instantiate(entry.Item, position, new Quaternion(0f, 0f, 0f, 0f));
                        // The new item is offered to the player at once, and a successful
                        // interaction counts as an automatic pickup.
                        if (InteractionManager.Instance.Interact(Player.Instance.gameObject, obj))
                        {
                            //auto picked up
                            anyDropped = true;
                        }
                        else
                        {
                            // The already spawned instance is passed with ObjectIsInstance true,
                            // so Drop scatters this object instead of making another copy; speed
                            // -1 makes it pick a random explode speed.
                            Drop(position, obj, 1, false, -1f, true);
                        }
                    }
                    //tell subject it dropped
                    if (loot.LootDropConditions != null)
                    {
                        // DropSuccess is called once for each entry that passed, not once per
                        // spawned item.
                        loot.LootDropConditions.DropSuccess();
                    }

                    //destroy 
                    if (destroyAfterLooting)
                    {
                        // This runs inside the entry loop, once for each passing entry; a
                        // Character is sent through SetToDie instead of being destroyed outright.
                        if (subject)
                        {
                            Character character = subject.GetComponent<Character>();
                            if (character)
                            {
                                character.SetToDie(false, true);
                            }
                            else
                            {
                                GameObject.Destroy(subject);
                            }
                        }
                    }
                }

            }
            return anyDropped;
        }

        /// <summary>
        /// Creates amount copies of dropObject, giving each copy that has a SaveDataTag a fresh
        /// UID, and explodes them all at one shared speed in separate random directions.
        /// </summary>
        public bool Explode(Vector3 position, GameObject dropObject, int amount = 1, bool IsInteraction = false, float speed = -1f)
        {
            GameObject newItem = GameObject.Instantiate(dropObject);
            SaveDataTag save = newItem.GetComponent<SaveDataTag>();
            if (save != null)
            {
                save.GenerateUID();
            }

            var anyDropped = false;
            // A negative speed, including the default -1, picks a random speed between the
            // LootSettings minimum and maximum explode speeds.
            if (speed < 0f)
            {
                speed = UnityEngine.Random.Range(Engine.Instance.LootSettings.MinItemExplodeSpeed, Engine.Instance.LootSettings.MaxItemExplodeSpeed);
            }

            for (int i = 0; i < amount; i++)
            {
                // The first copy is made before the loop, so only later iterations instantiate.
                if (i > 0)
                {
                    newItem = GameObject.Instantiate(dropObject);
                    save = newItem.GetComponent<SaveDataTag>();
                    if (save != null)
                    {
                        save.GenerateUID();
                    }
                }
                ExplodeObject(newItem, position, speed);
            }
            return anyDropped;
        }

        /// <summary>
        /// With ObjectIsInstance set, dropObject itself is scattered; otherwise copies are made
        /// from it. A negative speed is replaced by a random explode speed, as in Explode.
        /// </summary>
        public bool Drop(Vector3 position, GameObject dropObject, int amount = 1, bool IsInteraction = false, float speed = -1f, bool ObjectIsInstance=false, int slotResult = -1)
        {
            GameObject newItem;
            if (ObjectIsInstance)
            {
                newItem = dropObject;
            }
            else
            {
                newItem = GameObject.Instantiate(dropObject);
            }

            var anyDropped = false;
            if (speed < 0f)
            {
                speed = UnityEngine.Random.Range(Engine.Instance.LootSettings.MinItemExplodeSpeed, Engine.Instance.LootSettings.MaxItemExplodeSpeed);
            }

            for (int i = 0; i < amount; i++)
            {
                // The first iteration uses newItem; later iterations instantiate a fresh copy only
                // when dropObject isn't already an instance.
                DropObject(i > 0 && !ObjectIsInstance ? GameObject.Instantiate(dropObject) : newItem, position, speed);
            }
            return anyDropped;
        }

        /// <summary>
        /// Same gating and per-entry rolls as Collect, but here every spawned item counts as
        /// dropped, so the result is true as soon as one entry passes.
        /// </summary>
        public bool Drop(Vector3 position, Loot loot, GameObject subject = null, bool isInteraction = false, bool pop = false, bool transferWeakness = false)
        {
            LootTable table = loot.LootTable;
            bool anyDropped = false;

            //check if we satisfy the drop conditions of this object
            if (loot.LootDropConditions != null)
            {
                if (!loot.LootDropConditions.MeetsConditions())
                {
                    return false;
                }
            }

            foreach (var entry in table.Entries)
            {
                //check entry conditions
                bool proceed = true;
                int numToDrop = UnityEngine.Random.Range(1, entry.NumToSpawn + 1);

                if (!MathE.RandomChance(entry.Chance))
                {
                    proceed = false;
                }

                foreach(var condition in entry.Conditions)
                {
                    //proceed to next entry if any condition is not satisfied
                    if (!condition.MeetsCondition(subject, table, entry, isInteraction))
                    {
                        proceed = false;
                        break;
                    }
                }
                
                if (proceed)
                {
                    for (int i = 0; i < numToDrop; i++)
                    {
                        GameObject newItem = GameObject.Instantiate(entry.Item);
                        // Items carrying a NavMeshAgent are warped straight to the position and
                        // are neither popped nor exploded.
                        NavMeshAgent agent = newItem.GetComponent<NavMeshAgent>();
                        if (agent != null)
                        {
                            agent.Warp(position);
                        }
                        else if (pop)
                        {
                            // Pop uses the pop speed range from LootSettings, whereas the explode
                            // branch below uses the explode speed range.
                            PopObject(newItem, position, UnityEngine.Random.Range(Engine.Instance.LootSettings.MinItemPopSpeed, Engine.Instance.LootSettings.MaxItemPopSpeed));
                            Debug.Log("Loot Pop: " + newItem.name, newItem);
                        }
                        else
                        {
                            ExplodeObject(newItem, position, UnityEngine.Random.Range(Engine.Instance.LootSettings.MinItemExplodeSpeed, Engine.Instance.LootSettings.MaxItemExplodeSpeed));
                            Debug.Log("Loot Explode: " + newItem.name, newItem);
                        }
                        anyDropped = true;
                    }
                    //tell subject it dropped
                    if (loot.LootDropConditions != null)
                    {
                        loot.LootDropConditions.DropSuccess();
                    }
                }

            }

            //always true if it successfully checks but has no loot to drop
            if (table.Entries.Count == 0)
            {
                // A table with no entries counts as success once the drop conditions pass, even
                // though nothing spawned and DropSuccess wasn't called.
                return true;
            }

            return anyDropped;
        }

        /// <summary>
        /// Each direction component is drawn separately from -1 to 1 and isn't normalised, so (1,
        /// 1) has length about 1.41 while (0.1, 0) has length 0.1. A Droppable is added when the
        /// object lacks one.
        /// </summary>
        private void DropObject(GameObject dropObject, Vector3 position, float speed)
        {
            //for manually dropped items
            Vector2 rndDir = new Vector2(
                UnityEngine.Random.Range(-1f, 1f),
                UnityEngine.Random.Range(-1f, 1f));

            Droppable drop = dropObject.GetComponent<Droppable>() ?? dropObject.AddComponent<Droppable>();
            drop.Drop(rndDir, position, speed);
        }

        /// <summary>
        /// Reuses the object's Throwable or adds one, then explodes it in an unnormalised random
        /// direction.
        /// </summary>
        private void ExplodeObject(GameObject dropObject, Vector3 position, float speed)
        {
            // for doing a big explosion of physical items out from a point (fairy bell, etc)
            Throwable t = dropObject.GetComponent<Throwable>() ?? dropObject.AddComponent<Throwable>();

            Vector2 rndDir = new Vector2(
                UnityEngine.Random.Range(-1f, 1f),
                UnityEngine.Random.Range(-1f, 1f));

            t.Explode(rndDir, position, speed);
        }

        /// <summary>
        /// Same as ExplodeObject but calls Pop on the Throwable.
        /// </summary>
        private void PopObject(GameObject dropObject, Vector3 position, float speed)
        {
            // for popping physical items out from a point
            Throwable t = dropObject.GetComponent<Throwable>() ?? dropObject.AddComponent<Throwable>();

            Vector2 rndDir = new Vector2(
                UnityEngine.Random.Range(-1f, 1f),
                UnityEngine.Random.Range(-1f, 1f));
            t.Pop(rndDir, position, speed);
        }
    }
}
