/*
 * Spawns copies of ItemToSpawn inside the area and keeps track of them. Start registers the area,
 * subscribes to the entity-destroyed and item-picked-up events, and calls Initialize, which fills
 * the area at once unless RegenStyle is ON_CALL; in that case only OnCall spawns. DoReplenish
 * decides from the day counter whether a refill is due. SpawnItem places one clone on the NavMesh
 * and records it in spawnedItems, and UpdateObjectPositions copies those clones' positions into
 * objectPositions so later spawns can reuse spots by index. With TIME style and ContinuouslySpawn
 * set, Update tops the count back up as items disappear.
 */
using System.Collections.Generic;
using MBEvents;
using UnityEngine;
using UnityEngine.AI;
using Wytchwood.Behaviors;
using Wytchwood.Extensions;

namespace Wytchwood
{
    /// <summary>
    /// Experimenting with a different way to add objects to areas.
    /// This will move objects around to random positions within an area.
    /// </summary>
    public class ItemGeneratorArea : Area
    {
        public GameObject ItemToSpawn;
        public bool ChanceToFlipXScale = true;
        public bool AllowHideFromPlayerSpawn = true;
        public string NavMeshArea;
        [Range(0, 100)] public int NumberOfItems;
        public bool ContinuouslySpawn;

        public RegenerationStyle RegenStyle;
        public float SpawnDelaySeconds;
        public int DaysBetweenRegeneration;
        public MoonPhase MoonPhaseRegen;

        [HideInInspector]
        public int currentActiveItems = 0;

        /// <summary>
        /// Rebuilt from spawnedItems by UpdateObjectPositions. SpawnItem uses entry i, when it
        /// exists, in place of a random point.
        /// </summary>
        public List<Vector3> objectPositions = new List<Vector3>();
        private List<GameObject> spawnedItems = new List<GameObject>();

        /// <summary>
        /// Day of the last refill; DoReplenish compares TimeManager's current day against it.
        /// </summary>
        [HideInInspector] public int lastRespawnDay;
        [HideInInspector] public float lastRespawnTime;

        private float nextSpawnAt = 0f;

        public bool setCharacterWanderPositionToArea = false;

        public static MBEvent<Entity> Event_EntityDestroyed { get; } = new MBEvent<Entity>();
        #region Unity Lifecycle

        /// <summary>
        /// Stays false until Initialize has run, so Update does nothing before Start.
        /// </summary>
        private bool IsReady = false;
        /// <summary>
        /// Delay timer for continuous spawning: it is armed when a shortfall is first seen and
        /// cleared after each delayed spawn.
        /// </summary>
        private bool continuousSpawnAvailiable = false;
        private float currentContinuousTimer = 0f;
        private float timeContinuousSpawnBecameAvailible;
        
        protected override void Start()
        {
            AreaManager.Instance.RegisterArea(this);
            areaCollider = GetComponent<Collider>();
            areaMask = -1;

            // Both events remove the item from spawnedItems, so the count and positions stay
            // current when a spawned thing is killed or picked up.
            Event_EntityDestroyed.AddListener(WorldEvent_ItemRemoved);
            Engine.Instance.Event_ItemPickedUp.AddListener(WorldEvent_ItemRemoved);

            Initialize();
        }

        private void OnEnable()
        {
            
        }

        private void Initialize()
        {
            // ON_CALL areas start empty; for them GenerateItems runs only through OnCall.
            if (RegenStyle == RegenerationStyle.ON_CALL)
            {
                IsReady = true;
                return;
            }

            GenerateItems();

            nextSpawnAt = 0f;
            IsReady = true;
        }

        public void OnCall()
        {
            if (RegenStyle == RegenerationStyle.ON_CALL)
                GenerateItems();
        }

        private void Update()
        {
            if (IsReady == false)
                return;

            // Only TIME style has per-frame behavior. The other styles fill only in Initialize or
            // through OnCall.
            if (RegenStyle == RegenerationStyle.ON_CALL)
                return;

            if (RegenStyle != RegenerationStyle.TIME)
                return;

            if (ContinuouslySpawn)
            {
                bool changedPositions = false;
                for (int i = 0; i < spawnedItems.Count; i++)
                {
                    // items are null when they're killed
                    if (spawnedItems[i] == null)
                    {
                        // Destroyed GameObjects compare equal to null. The i-- rechecks the
                        // element that shifted into slot i after the removal.
                        spawnedItems.RemoveAt(i);
                        changedPositions = true;
                        i--;
                    }
                }

                currentActiveItems = spawnedItems.Count;

                if (changedPositions)
                {
                    UpdateObjectPositions();
                }

                changedPositions = false;

                if (currentActiveItems < NumberOfItems)
                {
                    // Example: NumberOfItems 5 with 3 items alive gives a deficit of 2.
                    int currentDeficit = NumberOfItems - currentActiveItems;

                    // The delay is measured from the first frame a shortfall is seen. Example: a
                    // shortfall seen at Time.time 10 with SpawnDelaySeconds 5 spawns one item on
                    // the first frame after 15. The timer then rearms on the next frame if items
                    // are still missing.
                    if (!continuousSpawnAvailiable)
                    {
                        timeContinuousSpawnBecameAvailible = Time.time;
                        continuousSpawnAvailiable = true;
                    }

                    if (SpawnDelaySeconds > 0)
                    {
                        // spawn one
                        if (currentDeficit > 0 && Time.time > timeContinuousSpawnBecameAvailible + SpawnDelaySeconds)
                        {
                            SpawnItem(currentActiveItems, AllowHideFromPlayerSpawn);
                            changedPositions = true;
                            continuousSpawnAvailiable = false;
                            timeContinuousSpawnBecameAvailible = 0f;
                        }
                    }
                    else // just spawn in the items
                    {
                        // With no delay the whole deficit is spawned in a single frame. The
                        // indices start at the live count, so any index past the end of
                        // objectPositions falls back to a random point.
                        for (int j = 0; j < currentDeficit; j++)
                        {
                            SpawnItem(currentActiveItems + j, AllowHideFromPlayerSpawn);
                            changedPositions = true;
                        }
                    }
                }

                if (changedPositions)
                {
                    UpdateObjectPositions();
                }
            }
        }

        private void SpawnItem(int i, bool hideSpawnFromPlayer = false)
        {
            // The random point is only a fallback. It is replaced when objectPositions has an
            // entry for index i.
            Vector3 spawnPoint = GetRandomPoint(null, 1f);

            if (objectPositions.Count > i)
            {
                spawnPoint = objectPositions[i];
            }

            if (spawnPoint == Vector3.zero)
            {
                Debug.LogError("Spawning item at (0, 0, 0). This usually means a random point on the NavMesh couldn't be found.");
            }

            Vector3 position = new Vector3(spawnPoint.x, spawnPoint.y, spawnPoint.z);

            NavMeshHit hit;
            // Snaps the point to the nearest NavMesh position within 10 units on any area. If none
            // is found, the unsnapped point is kept.
            if (NavMesh.SamplePosition(position, out hit, 10.0f, -1))
                position = hit.position;

            GameObject spawnedObject = Instantiate(ItemToSpawn, position, ItemToSpawn.transform.rotation);

            Destroy(spawnedObject.GetComponent<SaveDataTag>());
            
            NavMeshAgent navMeshAgent = spawnedObject.GetComponent<NavMeshAgent>();

            // character
            if (navMeshAgent != null)
            {
                // Warp moves an agent without pathing. Writing the transform of an agent directly
                // can be undone by the agent's own position update.
                navMeshAgent.Warp(position);
            }
            else // item, not character
            {
                spawnedObject.transform.position = position;
            }

            if (setCharacterWanderPositionToArea)
            {
                var utilityTreeController =
                    spawnedObject.GetComponent<BehaviorFramework.UtilityTreeController>();
                // Only clones with a WanderBehavior get their wander area set to this area's name.
                if (utilityTreeController &&
                    utilityTreeController.GetBehavior("WanderBehavior") != null)
                {
                    var wanderBehavior =
                        (utilityTreeController.GetBehavior("WanderBehavior") as WanderBehavior);
                    wanderBehavior.AreaName = AreaName;
                }

            }


            // GeneratedItem lifts the clone 100 units up and puts it back at its spot only once
            // that spot is outside the camera viewport plus a 0.1 margin. GenerateItems passes the
            // default false, so the initial fill appears at once.
            if (hideSpawnFromPlayer)
            {
                GeneratedItem generatedItemComponent =spawnedObject.AddComponent<GeneratedItem>();
                generatedItemComponent.SetAssociatedAreaInfo(this.gameObject);
            }

            spawnedItems.Add(spawnedObject);
            UpdateObjectPositions();

            // add map icons
            if (spawnedObject.GetComponent<MapIconHandler>())
            {
                spawnedObject.GetComponent<MapIconHandler>().OnSpawn(this.gameObject);
            }

            // random chance to flip horizontally
            if (ChanceToFlipXScale)
            {
                var originalScale = spawnedObject.transform.localScale;
                // Half the time the clone is mirrored on X. A child named collider is mirrored
                // with the same result so the two stay aligned.
                bool flip = MathE.RandomChance(0.5f);
                spawnedObject.transform.localScale = flip
                    ? new Vector3(originalScale.x * -1, originalScale.y, originalScale.z)
                    : originalScale;

                Transform colliderTransform = spawnedObject.transform.Find("collider");
                if (colliderTransform != null)
                {
                    Vector3 colliderScale = colliderTransform.transform.localScale;
                    colliderTransform.transform.localScale = flip
                        ? new Vector3(colliderScale.x * -1, colliderScale.y, colliderScale.z)
                        : colliderScale;
                }
            }

            AreaAwareItem item = spawnedObject.GetComponent<AreaAwareItem>();
            if (item)
            {
                item.Area = this;
            }

            var plant = spawnedObject.GetComponent<Plant>();

            if (plant)
            {
                Destroy(plant);
            }
        }

        private void GenerateItems()
        {
            // Example: NumberOfItems 5, a refill due and 2 tracked items spawns 3. With no refill
            // due, newCount goes negative and nothing spawns.
            int newCount = 0;
            if (DoReplenish())
            {
                newCount = NumberOfItems;
                lastRespawnDay = TimeManager.Instance.Day;
            }

            newCount -= spawnedItems.Count;

            for (int i = 0; i < newCount; i++)
            {
                SpawnItem(i);
            }

            UpdateObjectPositions();
        }

        private void DestroyItems()
        {
            foreach (var spawnedEntity in spawnedItems)
            {
                if (spawnedEntity == null) continue;
                int index = spawnedItems.IndexOf(spawnedEntity);
                spawnedItems.RemoveAt(index);
            }

            spawnedItems.Clear();
            UpdateObjectPositions();
        }

        #endregion
        
        private void UpdateObjectPositions()
        {
            // Positions are added in spawnedItems order. The rebuild ends at the first destroyed
            // item, or at the first item still carrying GeneratedItem, whose transform is lifted
            // off its real spot.
            objectPositions.Clear();
            foreach (var spawnedEntity in spawnedItems)
            {
                if (spawnedEntity == null) return;
                if (spawnedEntity.GetComponent<GeneratedItem>()) return;

                // Each item is first passed to RestrictToNavMesh with the named NavMeshArea, or
                // with -1 when no name is set.
                if (!string.IsNullOrEmpty(NavMeshArea))
                {
                    TransformE.RestrictToNavMesh(spawnedEntity.transform, NavMesh.GetAreaFromName(NavMeshArea));
                }
                else
                {
                    TransformE.RestrictToNavMesh(spawnedEntity.transform, -1);
                }

                objectPositions.Add(spawnedEntity.transform.position);
            }
        }

        private bool DoReplenish()
        {
            var doReplenish = false;
            switch (RegenStyle)
            {
                case RegenerationStyle.TIME:
                    // The Day == 1 && lastRespawnDay < 1 clause gives the first refill on day 1,
                    // before any refill is recorded. After that, TIME refills on any later day:
                    // for example, last refill on day 3 and current day 4.
                    if (TimeManager.Instance.Day == 1 && lastRespawnDay < 1 ||
                        TimeManager.Instance.Day > lastRespawnDay)
                    {
                        doReplenish = true;
                    }

                    break;

                case RegenerationStyle.LUNAR_CYCLE:
                    // && binds tighter than ||, so after the first refill this style needs both a
                    // later day and a moon phase equal to MoonPhaseRegen.
                    if (TimeManager.Instance.Day == 1 && lastRespawnDay < 1 ||
                        TimeManager.Instance.Day > lastRespawnDay &&
                        TimeManager.Instance.CurrentMoonPhase == MoonPhaseRegen)
                    {
                        doReplenish = true;
                    }

                    break;

                case RegenerationStyle.DAYS:
                    // Example: last refill on day 2 with DaysBetweenRegeneration 3 refills on day
                    // 5 and after.
                    if (TimeManager.Instance.Day == 1 && lastRespawnDay < 1 ||
                        TimeManager.Instance.Day >= lastRespawnDay + DaysBetweenRegeneration)
                    {
                        doReplenish = true;
                    }

                    break;

                case RegenerationStyle.ON_CALL:
                {
                    // ON_CALL always reports a refill, so each OnCall fills up to NumberOfItems.
                    doReplenish = true;
                    break;
                }
            }

            return doReplenish;
        }

        /// <summary>
        /// Called when an entity is destroyed by our combat system. Doesnt happen if you destroy it with Destroy(foo);
        /// </summary>
        /// <param name="entity"></param>
        private void WorldEvent_ItemRemoved(Entity entity)
        {
            // After the removal, currentActiveItems and objectPositions are brought back in step
            // with the list.
            if (spawnedItems.Contains(entity.gameObject))
            {
                int index = spawnedItems.IndexOf(entity.gameObject);
                spawnedItems.RemoveAt(index);

                currentActiveItems = spawnedItems.Count;
                UpdateObjectPositions();
            }
        }
        
        /// <summary>
        /// Called when an item is picked up.
        /// </summary>
        /// <param name="invItem"></param>
        private void WorldEvent_ItemRemoved(InventoryItem invItem)
        {
            // Same removal as the Entity overload, for items taken into the inventory.
            if (spawnedItems.Contains(invItem.gameObject))
            {
                int index = spawnedItems.IndexOf(invItem.gameObject);
                spawnedItems.RemoveAt(index);

                currentActiveItems = spawnedItems.Count;
                UpdateObjectPositions();
            }
        }
    }
}
