/*
 * Area that holds a set of NPC prefabs and spawn settings. SpawnNewNPC picks one prefab uniformly
 * from NPCsToSpawn, instantiates it and keeps it in currentNPC.
 */
using UnityEngine;

namespace Wytchwood
{
    public class NPCGeneratorArea : Area
    {
        public GameObject[] NPCsToSpawn;
        public string NavMeshArea;
        private GameObject currentNPC;

        public int DaysBetweenRegeneration;
        public int MaxToSpawn = 1;

        #region Unity lifecycle

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
        }

        #endregion
        
        private void SpawnNewNPC()
        {
            // The int overload excludes the max, so every array index can be chosen. An empty
            // array makes the indexing throw.
            var index = Random.Range(0, NPCsToSpawn.Length);
            currentNPC = GameObject.Instantiate(NPCsToSpawn[index]);
            
        }
    }
}
