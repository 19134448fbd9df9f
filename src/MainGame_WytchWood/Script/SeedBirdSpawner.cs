/*
 * Spawns birds near dropped seeds. When the engine reports a dropped item whose Entity, or that of
 * any direct child, has the seed keyword, the item's transform is queued as a spawn point. Update
 * takes queued points in first-in, first-out order. It places one bird every SpawnRate seconds, at
 * a random horizontal offset within RandomRange, under the level root. It only spawns while fewer
 * than MaxSpawn birds are tracked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
	public class SeedBirdSpawner : MonoBehaviour
    {
        public GameObject BirdPrefab;
        public float SpawnRate;
        public float RandomRange = 2;
        public int MaxSpawn = 10;

        public KeyWord seedKeyword;

        private List<Transform> toSpawnPositions = new List<Transform>();
        private List<GameObject> spawnedObjects = new List<GameObject>();
        private float nextSpawnAt = 0f;

        private void Awake()
        {
            //story events
            Engine.Instance.Event_ItemDropped.AddListener(WorldEvent_ItemDropped);
        }

        void Update()
        {
            // Destroyed birds are pruned only from the front of the list, one per frame. A
            // destroyed bird further back still counts toward MaxSpawn until every bird ahead of
            // it is gone.
            if(spawnedObjects.Count > 0 && spawnedObjects[0] == null)
            {
                spawnedObjects.RemoveAt(0);
                return;
            }

            if (nextSpawnAt < Time.time && toSpawnPositions.Count > 0 && spawnedObjects.Count < MaxSpawn)
            {
                // A seed destroyed before its bird spawned is dropped from the queue, without
                // spawning and without resetting the timer.
                if (toSpawnPositions[0] == null)
                {
                    toSpawnPositions.RemoveAt(0);
                    return;
                }

                GameObject newBird = GameObject.Instantiate(BirdPrefab, Engine.Instance.LevelRoot);
                // The circle sample is mapped onto X and Z; with RandomRange 2, a sample of (0.5,
                // -0.25) gives an offset of (1, 0, -0.5).
                Vector2 newPos = UnityEngine.Random.insideUnitCircle * RandomRange;
                newBird.transform.position = toSpawnPositions[0].position + new Vector3(newPos.x, 0, newPos.y);
                spawnedObjects.Add(newBird);
                nextSpawnAt = Time.time + SpawnRate;
                toSpawnPositions.RemoveAt(0);
            }
        }

        private void WorldEvent_ItemDropped(InventoryItem invItem)
        {
            var entity = invItem.transform.GetComponent<Entity>();
            var found = false;
            if (entity != null && KeywordFunctions.ContainsKeyword(entity.Keywords, seedKeyword))
            {
                found = true;
            }
            else
            {
                foreach (Transform child in invItem.transform)
                {
                    entity = child.GetComponent<Entity>();
                    if (entity != null && KeywordFunctions.ContainsKeyword(entity.Keywords, seedKeyword))
                    {
                        found = true;
                    }
                }
            }

            if (found)
            {
                toSpawnPositions.Add(invItem.transform);
                Debug.Log("Recorded seed as spawn position");
            }
        }
    }
}
