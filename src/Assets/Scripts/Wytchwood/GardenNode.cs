/*
 * Manages one garden plot that grows three identical plant objects. Each evaluation decides from
 * the watering, its water type and the moon phase at planting whether they are a mound, a sprout
 * or grown, whether they die, or whether they turn into another plant. SpawnPlantFromName is the
 * entry point: it resolves the plant and starter from Engine.Items and runs OnInitComplete to
 * recompute the stage from the stored day and water fields. It then instantiates the plants unless
 * that evaluation killed them. WaterNode and Reset write the state OnInitComplete reads, and Swap
 * with plantSwapped lets a change condition replace the plant that gets spawned.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Wytchwood
{
    public class GardenNode : MonoBehaviour
    {
        [HideInInspector]
        public bool IsPlanted = false;
        /// <summary>
        /// IsPlantGrown reads this single reference, not the Plants list.
        /// </summary>
        [HideInInspector]
        public Plant Plant;

        public List<Plant> Plants;
        /// <summary>
        /// SpawnPlantFromName reads the first three entries, so at least three positions are
        /// needed.
        /// </summary>
        public List<Transform> PlantPositions;
        /// <summary>
        /// Set by WaterNode and matched against the water type of each growth, death and change
        /// condition; Reset leaves it unchanged.
        /// </summary>
        public string currentWater;
        /// <summary>
        /// Recorded at planting and compared with a condition's target phase; Reset puts it back to
        /// FullMoon.
        /// </summary>
        public MoonPhase plantedMoonPhase;

        public bool DrawGizmos = false;

        [HideInInspector]
        public GameObject PlantStarter;
        public Plant PlantToGrow;

        private MeshRenderer meshRenderer;

        public PlantStages NodePlantStage;

        public int dayPlanted;

        /// <summary>
        /// Both hold TimeManager day numbers and Reset zeroes them; planted on day 3 and checked on
        /// day 6 gives a growth age of 3.
        /// </summary>
        public int lastDayWatered;

        /// <summary>
        /// Shared by every node. WaterNode applies WetColor, and BaseColor returns after Reset or
        /// when a growth pass finds the last watering was before today.
        /// </summary>
        public static Color BaseColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        public static Color WetColor = new Color(0.7f, 0.6f, 0.6f, 0.5f);

        /// <summary>
        /// Set by Reset(true); SpawnPlantFromName checks it right after OnInitComplete to skip
        /// spawning, then clears it.
        /// </summary>
        public bool plantDied;

        /// <summary>
        /// Set by Swap so the next SpawnPlantFromName keeps the swapped PlantStarter and
        /// PlantToGrow instead of looking them up by name.
        /// </summary>
        public bool plantSwapped;

        public bool IsPlantGrown
        {
            get
            {
                return Plant != null && Plant.PlantStage == PlantStages.Grown;
            }
        }

        public bool IsWatered {get;set;}

        public int CurrentGrowthDay { get; set; }
        public int TargetGrowthDay { get; set; }
        public int DaysWithoutWater { get; set; }

        private void Awake()
        {
            Engine.Instance.Event_DayEnded.AddListener(Event_DayEnded);
            // The first MeshRenderer on this object or its children is the one tinted; WaterNode
            // and Reset need it to exist.
            meshRenderer = GetComponentInChildren<MeshRenderer>();
        }

        //Runs logic that checks growth state when the node is initialized with simple data if it was planted or not
        public void OnInitComplete(Plant currentPlant)
        {
            //See if the object is planted
            int currentGrowthDay = TimeManager.Instance.Day - dayPlanted;
            // Last watered on day 4 and now day 6 gives 2, which is over 1 and resets the node
            // below.
            int dayHasBeenUnwatered = TimeManager.Instance.Day - lastDayWatered;

            //Exit early if we don't have a valid plant
            if (Plants.Count < 1)
            {
                // With no spawned plants, only a node already at Grown returns here; any other
                // stage carries on.
                if (NodePlantStage == PlantStages.Grown)
                    return;
            }

            //reset to blank if the plant hasn't been watered after a Day
            if (IsPlanted && !IsWatered && !IsPlantGrown && dayHasBeenUnwatered > 1)
            {
                // Reset destroys the plants and sets plantDied, which stops SpawnPlantFromName
                // from spawning new ones.
                Reset();
            }
            else if (IsPlanted)
            {
                //needs water to grow?
                if (!currentPlant.NeedsWaterToGrow || (currentPlant.NeedsWaterToGrow && HasBeenWatered()))
                {
                    // Only the first condition matching the current water, or marked noCondition,
                    // is applied; a wrong moon phase leaves the whole loop instead of trying the
                    // next one. TargetGrowthDay still holds its earlier value, as
                    // SpawnPlantFromName sets it only after this call.
                    foreach (GrowthConditions growthCondition in currentPlant.growthConditions)
                    {
                        if (currentWater == growthCondition.waterType || growthCondition.noCondition)
                        {
                            if (growthCondition.useMoonPhase)
                            {
                                if (plantedMoonPhase != growthCondition.targetMoonPhase)
                                    break; //moon phase check failed, break early
                            }

                            // Grown is tested before the planting-day case, so a target of 0 makes
                            // seeds sown today grown.
                            if (currentGrowthDay >= TargetGrowthDay)
                            {
                                NodePlantStage = PlantStages.Grown;
                            }
                            //if we planted the seeds today, show a mound
                            else if (TimeManager.Instance.Day == dayPlanted)
                            {
                                NodePlantStage = PlantStages.Mound;
                            }
                            else
                            {
                                NodePlantStage = PlantStages.Sprout;
                            }

                            //Update all plants to reflect changes
                            foreach (Plant planttoUpdate in Plants)
                            {
                                planttoUpdate.PlantStage = NodePlantStage;
                            }
                            // A watering from an earlier day no longer shows, so the wet tint is
                            // cleared; one from today keeps WetColor.
                            if (TimeManager.Instance.Day > lastDayWatered)
                            {
                                meshRenderer.material.color = BaseColor;
                            }
                            
                            break;
                        }
                    }

                    // Runs after growth and can override it: past the planting day the node resets
                    // and sets plantDied, while on the planting day the seeds stay a mound.
                    foreach (DeathConditions deathCondition in currentPlant.deathConditions)
                    {
                        if (currentWater == deathCondition.waterType)
                        {
                            if (deathCondition.useMoonPhase)
                            {
                                if (plantedMoonPhase != deathCondition.targetMoonPhase)
                                    break; //moon phase check failed, break early
                            }

                            if (currentGrowthDay >= TargetGrowthDay)
                            {
                                Reset();
                            }
                            else if (TimeManager.Instance.Day == dayPlanted)
                            {
                                NodePlantStage = PlantStages.Mound;
                            }
                            else
                            {
                                Reset();
                            }
                            break;
                        }
                    }

                    // Runs last, so a match sets the final stage and swaps PlantToGrow to the
                    // condition's new plant while keeping the same starter; SpawnPlantFromName
                    // then instantiates that new plant.
                    foreach (ChangeConditions changeCondition in currentPlant.changeConditions)
                    {
                        if (currentWater == changeCondition.waterType)
                        {
                            if (changeCondition.useMoonPhase)
                            {
                                if (plantedMoonPhase != changeCondition.targetMoonPhase)
                                    break; //moon phase check failed, break early
                            }

                            if (currentGrowthDay >= TargetGrowthDay)
                            {
                                NodePlantStage = PlantStages.Grown;
                                Swap(changeCondition.newPlant.name, PlantStarter.name);
                            }
                            else if (TimeManager.Instance.Day == dayPlanted)
                            {
                                NodePlantStage = PlantStages.Mound;
                                Swap(changeCondition.newPlant.name, PlantStarter.name);
                            }
                            else
                            {
                                NodePlantStage = PlantStages.Sprout;
                                Swap(changeCondition.newPlant.name, PlantStarter.name);
                            }
                            break;
                        }
                    }
                }
            }
            
        }

        public bool HasBeenWatered()
        {
            // True when watered today or yesterday: watered on day 5 counts through day 6 but not
            // day 7.
            return TimeManager.Instance.Day - lastDayWatered <= 1;
        }

        public bool HasBeenWateredToday()
        {
            return TimeManager.Instance.Day == lastDayWatered;
        }

        void OnDrawGizmos()
        {
            if (DrawGizmos)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(transform.position, 0.1f);
            }
        }

        //Changes the color of the garden node to simulate being watered
        public void WaterNode(string waterType)
        {
            IsWatered = true;
            lastDayWatered = TimeManager.Instance.Day;
            // Writing through material gives this renderer its own material instance in Unity, so
            // only this node is tinted.
            meshRenderer.material.color = WetColor;
            currentWater = waterType;
            DaysWithoutWater = 0;
        }

        //Reset the data on the garden node (setting it back to default color)
        public void Reset(bool die = true)
        {
            // With die false the plant objects are not destroyed, only dropped from Plants, and
            // plantDied is left alone.
            if (die)
            {
                plantDied = true;
                foreach (Plant p in Plants)
                {
                    Destroy(p.gameObject);
                }
            }
            Plants.Clear();
            IsPlanted = false;
            plantedMoonPhase = MoonPhase.FullMoon;
            IsWatered = false;
            lastDayWatered = 0;
            dayPlanted = 0;
            meshRenderer.material.color = BaseColor;
        }

        public void Swap(string plantName, string starterName)
        {
            PlantStarter = Engine.Items[starterName].gameObject;
            PlantToGrow = Engine.Items[plantName].GetComponent<Plant>();
            plantSwapped = true;
        }

        //Spawn Plant from given name
        public void SpawnPlantFromName(string plantName, string plantStarterName, bool planted = false, PlantStages plantStage = PlantStages.Mound)
        {
            // A pending swap overrides the names passed in, for this one call only.
            if (!plantSwapped)
            {
                PlantStarter = Engine.Items[plantStarterName].gameObject;
                PlantToGrow = Engine.Items[plantName].GetComponent<Plant>();
            } 
            else
            {
                plantSwapped = false;
            }


            // On a fresh planting after Reset, IsPlanted is false, so this evaluates nothing and
            // the stage is forced to Mound below.
            OnInitComplete(PlantToGrow);

            if (plantDied) //don't spawn any plants if they died
            {
                plantDied = false;
                return;
            }

            for (int i = 0; i < 3; i++)
            {
                Vector3 plantPos = PlantPositions[i].position;
                // Copies the Engine.Items entry named like PlantToGrow, so a swapped plant is
                // spawned from its registered item.
                GameObject PlantObject = Instantiate(Engine.Items[PlantToGrow.name].gameObject);
                Plant newPlant = PlantObject.GetComponent<Plant>();
                newPlant.transform.parent = transform;
                newPlant.transform.position = plantPos;
                newPlant.gameObject.AddComponent<BlockInteraction>();
                // A fresh planting always starts as a mound; a restore uses the stage
                // OnInitComplete worked out.
                if (!planted)
                {
                    newPlant.PlantStage = NodePlantStage;
                }
                else
                {
                    newPlant.PlantStage = PlantStages.Mound;
                }
                newPlant.Initialize(this);
                Destroy(newPlant.GetComponent<SaveDataTag>());
                Plants.Add(newPlant);
            }
            if (planted)
            {
                plantedMoonPhase = TimeManager.Instance.CurrentMoonPhase; //track moon phase at planting time
                NodePlantStage = PlantStages.Mound;
            }
            IsPlanted = true;
            TargetGrowthDay = PlantToGrow.GetComponent<Plant>().DaysToGrow;
            // A grown restore leaves the node unplanted through Reset(false); the three plants
            // just spawned stay in the scene but are no longer in Plants.
            if (NodePlantStage == PlantStages.Grown)
            {
                Reset(false);
            }
            if (planted)
            {
                dayPlanted = TimeManager.Instance.Day;
            }
        }

        public void RecoverStarter()
        {
            // The starter copy goes under the node's grandparent at the node's position, then
            // Reset destroys the plants; plantDied is cleared afterwards so the next spawn is not
            // skipped.
            GameObject starterPlant = Instantiate(PlantStarter, transform.parent.parent);
            starterPlant.transform.position = transform.position;
            Reset();
            plantDied = false;
        }

        void Event_DayEnded()
        {

        }
    }
}
