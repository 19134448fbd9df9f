using System.Collections.Generic;
using System.Reflection;
using BehaviorFramework;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AI;
using Wytchwood.Example;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Xunit;

namespace Wytchwood.Tests
{
    // Jobs 16, 18-20, 22-25, 39: spell effects, creature AI, creatures, remote control, fishing, gardening, time, lamps, visuals.
    public class CreatureTests : GameTest
    {
        static void Boot()
        {
            Scenes.Register();
            Scenes.Boot();
        }

        // A creature as its prefab would be: entity, nav agent, the character, a four-sided spine body, optional AI JSON.
        static T Creature<T>(Vector3 at, string behaviours = null) where T : Character
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.transform.position = at;
            go.AddComponent<Entity>().DisplayName = typeof(T).Name;
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<SphereCollider>().radius = 0.5f;
            var character = go.AddComponent<T>();
            character.CharacterProperties = ScriptableObject.CreateInstance<CharacterProperties>();
            var data = new Spine.SkeletonData { Name = typeof(T).Name };
            data.AddBone("root");
            foreach (var side in new[] { "front", "back" })
            {
                data.AddBone(side, "root");
                data.AddBone(side + "_state_effects", side);
            }
            foreach (var name in new[] { "idle", "walk", "run", "death", "sleep", "cast", "attack", "warn", "eat" })
                data.AddAnimation(name, name == "idle" || name == "walk" || name == "run" ? 1f : 0.5f);
            var spine = new GameObject("Spine");
            spine.transform.SetParent(go.transform, false);
            var skeleton = spine.AddComponent<SkeletonAnimation>();
            skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            skeleton.skeletonDataAsset.skeletonData = data;
            var animation = spine.AddComponent<SpineAnimationController>();
            animation.SkeletonAnimation = skeleton;
            animation.SideCount = AnimationSideCount.FourSided;
            animation.StartRootAnimation = "idle";
            if (behaviours != null)
                go.AddComponent<UtilityTreeController>().SerializedBehaviors = behaviours;
            go.SetActive(true);
            return character;
        }

        [Fact]
        public void Wander_CreatureWalksToAPointInRangeThenIdles()
        {
            Random.InitState(7);
            var start = new Vector3(10f, 0f, 10f);
            var squirrel = Creature<Squirrel>(start, "[{'$type':'Wytchwood.Behaviors.WanderBehavior','MinWanderDistance':3,'MaxWanderDistance':4,'MovePauseTimeMin':1,'MovePauseTimeMax':1}]");
            UnityHost.RunFrames(3);
            var wander = Assert.IsType<Wytchwood.Behaviors.WanderBehavior>(squirrel.GetComponent<UtilityTreeController>().CurrentBehavior);
            Assert.Equal("walk", squirrel.AnimationController.CurrentRoot);
            Vector3 target = wander.GetVariable<Vector3>("WanderPosition");
            Assert.InRange(Vector3.Distance(start, target), 0.3f, 4.01f);
            for (int i = 0; i < 600 && squirrel.GetComponent<Idle>() == null; i++)
                UnityHost.RunFrame();
            UnityHost.RunFrames(2);
            Assert.InRange(Vector3.Distance(target, squirrel.transform.position), 0f, 0.21f);
            Assert.Equal("idle", squirrel.AnimationController.CurrentRoot);
        }

        [Fact]
        public void SetToDie_PlaysDeathRootThenDiesOnceRunningOnDeath()
        {
            var squirrel = Creature<Squirrel>(Vector3.zero);
            int deaths = 0;
            squirrel.Event_OnDeath.AddListener(() => deaths++);
            UnityHost.RunFrames(2);
            squirrel.SetToDie();
            squirrel.SetToDie();
            UnityHost.RunFrames(2);
            Assert.Equal("death", squirrel.AnimationController.CurrentRoot);
            Assert.True(squirrel.IsDying);
            Assert.Equal(0, deaths);
            UnityHost.RunFrames(40);
            Assert.Equal(1, deaths);
            Assert.True(squirrel == null);
        }

        // An item prefab registered by name as the Engine's item map would hold it.
        static T Item<T>(string name) where T : Component
        {
            var go = UnityHost.CreatePrefab(name);
            go.AddComponent<Entity>().DisplayName = name;
            var item = go.AddComponent<InventoryItem>();
            item.MaxStack = 99;
            Engine.Items[name] = item;
            return go.AddComponent<T>();
        }

        static KeyWord Keyword(string name)
        {
            var keyword = ScriptableObject.CreateInstance<KeyWord>();
            keyword.name = name;
            keyword.LayerMask = 1;
            Engine.Keywords[name] = keyword;
            return keyword;
        }

        [Fact]
        public void CastHook_RunsSpellActionPuttingCreatureToSleepForItsDuration()
        {
            Boot();
            var squirrel = Creature<Squirrel>(new Vector3(5f, 0f, 5f));
            var action = Item<Spell>("item_potion_sleep").gameObject.AddComponent<SpellAction>();
            action.spellEffectProperty = ScriptableObject.CreateInstance<SpellEffectProperties>();
            action.spellEffectProperty.spellProperties.effectToApply = SpellEffects.SleepEffect;
            action.spellEffectProperty.spellProperties.duration = 1f;
            Inventory bag = PlayerCharacter.Instance.Inventory;
            Assert.True(InventoryManager.Instance.AddItem(bag, "item_potion_sleep", 2));
            UnityHost.RunFrames(2);

            PlayerCharacter.Instance.OnCastTarget(InventoryManager.Instance.GetFirstSlotByName(bag, "item_potion_sleep"), squirrel.gameObject);
            UnityHost.RunFrame();
            Assert.NotNull(squirrel.GetComponent<SleepEffect>());
            Assert.True(squirrel.IsSleeping);
            Assert.Equal("sleep", squirrel.AnimationController.CurrentRoot);
            Assert.Equal(1, InventoryManager.Instance.GetItemCountByName(bag, "item_potion_sleep"));
            UnityHost.RunFrames(62);
            Assert.Null(squirrel.GetComponent<SleepEffect>());
            Assert.False(squirrel.IsSleeping);
            Assert.Equal("idle", squirrel.AnimationController.CurrentRoot);
        }

        [Fact]
        public void Flee_TakesOverFromWanderWhenThreatComesInRangeAndRunsAway()
        {
            Boot();
            Random.InitState(3);
            Keyword("Player");
            var wolf = new GameObject("Wolf");
            wolf.transform.position = new Vector3(30f, 0f, 0f);
            wolf.AddComponent<Entity>().Keywords.Add(Keyword("Predator"));
            wolf.AddComponent<SphereCollider>().radius = 0.5f;
            var squirrel = Creature<Squirrel>(Vector3.zero, "[{'$type':'Wytchwood.Behaviors.WanderBehavior','MinWanderDistance':1,'MaxWanderDistance':2}," +
                "{'$type':'Wytchwood.Behaviors.FleeBehavior','EntityKeywords':['Predator'],'RetreatMinRange':5,'RetreatMaxRange':6," +
                "'behaviorTriggers':[{'$type':'Wytchwood.ProximityTrigger','EntityKeywordNames':['Predator'],'Range':3}]}]");
            var ai = squirrel.GetComponent<UtilityTreeController>();
            UnityHost.RunFrames(5);
            Assert.IsType<Wytchwood.Behaviors.WanderBehavior>(ai.CurrentBehavior);

            wolf.transform.position = squirrel.transform.position + new Vector3(1.5f, 0f, 0f);
            UnityHost.RunFrames(2);
            Assert.IsType<Wytchwood.Behaviors.FleeBehavior>(ai.CurrentBehavior);
            UnityHost.RunFrames(180);
            Assert.True(Vector3.Distance(squirrel.transform.position, wolf.transform.position) > 4f);
        }

        // A garden bed as the scene holds it: a trigger collider, three plant positions and its soil mesh.
        static GardenNode GardenBed(Vector3 at)
        {
            var go = new GameObject("GardenNode");
            go.SetActive(false);
            go.transform.position = at;
            go.AddComponent<BoxCollider>();
            var soil = new GameObject("Soil").AddComponent<MeshRenderer>();
            soil.sharedMaterial = new Material((Shader)null);
            soil.transform.SetParent(go.transform, false);
            var node = go.AddComponent<GardenNode>();
            node.Plants = new List<Plant>();
            node.PlantPositions = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                var spot = new GameObject("Spot" + i).transform;
                spot.SetParent(go.transform, false);
                node.PlantPositions.Add(spot);
            }
            go.SetActive(true);
            return node;
        }

        [Fact]
        public void Garden_SeedPlantedGrowsWhenWateredAndDiesWhenLeftDry()
        {
            Boot();
            var plant = Item<Plant>("plant_nightshade");
            plant.DaysToGrow = 2;
            plant.growthConditions.Add(new GrowthConditions { noCondition = true });
            var seed = Item<GardenPlantable>("item_seed_nightshade");
            seed.Plant = plant.gameObject;
            Inventory bag = PlayerCharacter.Instance.Inventory;
            InventoryManager.Instance.AddItem(bag, "item_seed_nightshade", 2);
            TimeManager.Instance.Day = 3;
            var watered = GardenBed(Player.Instance.transform.position + Vector3.right);
            UnityHost.RunFrame();

            seed.Use();
            Assert.True(watered.IsPlanted);
            Assert.Equal(3, watered.Plants.Count);
            Assert.All(watered.Plants, p => Assert.Equal(PlantStages.Mound, p.PlantStage));
            Assert.Equal(1, InventoryManager.Instance.GetItemCountByName(bag, "item_seed_nightshade"));
            watered.WaterNode("water");
            var dry = GardenBed(Player.Instance.transform.position + Vector3.left * 0.5f);
            seed.Use();
            Assert.True(dry.IsPlanted);

            // Each day the scene is rebuilt from its saved garden data.
            var wateredData = Save(watered);
            var dryData = Save(dry);
            TimeManager.Instance.Day = 4;
            watered = Load(wateredData);
            Assert.Equal(3, watered.Plants.Count);
            Assert.All(watered.Plants, p => Assert.Equal(PlantStages.Sprout, p.PlantStage));
            watered.WaterNode("water");
            wateredData = Save(watered);
            TimeManager.Instance.Day = 5;
            var grown = Load(wateredData).GetComponentsInChildren<Plant>();
            Assert.Equal(3, grown.Length);
            Assert.All(grown, p => Assert.Equal(PlantStages.Grown, p.PlantStage));
            var dead = Load(dryData);
            Assert.Empty(dead.GetComponentsInChildren<Plant>());
            Assert.False(dead.IsPlanted);
        }

        static GardenNodeData Save(GardenNode node)
        {
            var data = new GardenNodeData("garden");
            data.InitDataFromObject(new SceneData("scene"), node.gameObject, null, null, false);
            Object.DestroyImmediate(node.gameObject);
            return data;
        }

        static GardenNode Load(GardenNodeData data)
        {
            var node = GardenBed(Vector3.zero);
            data.InitObjectFromData(node.gameObject);
            return node;
        }

        [Fact]
        public void LampVolume_LightsAndHoldsPlayerLampOnlyWithLantern()
        {
            Boot();
            // The player's body and lamp as its prefab carries them.
            Player player = Player.Instance;
            player.gameObject.AddComponent<CapsuleCollider>();
            player.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            var lamp = new GameObject("Lamp");
            lamp.transform.SetParent(player.transform, false);
            player.PlayerLight = lamp.AddComponent<Light>();
            player.PlayerLight.intensity = 0f;
            player.lightController = lamp.AddComponent<PlayerLightController>();
            int lit = 0;
            player.Event_OnEnableLamp.AddListener(() => lit++);
            var volume = new GameObject("LampVolume");
            volume.transform.position = new Vector3(20f, 0f, 20f);
            var box = volume.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(4f, 4f, 4f);
            volume.AddComponent<LampTriggerVolume>();
            Vector3 outside = player.transform.position;

            player.transform.position = volume.transform.position;
            UnityHost.RunFrames(3);
            Assert.False(player.lightController.LightActive);
            Assert.False(player.FreezeLight);

            player.transform.position = outside;
            UnityHost.RunFrames(2);
            InventoryManager.Instance.AddItem(player.Character.Inventory, Engine.Instance.SpecialItems.FireflyLantern.name);
            player.transform.position = volume.transform.position;
            UnityHost.RunFrames(3);
            Assert.True(player.lightController.LightActive);
            Assert.True(player.FreezeLight);
            Assert.Equal(1, lit);
            player.transform.position = outside;
            UnityHost.RunFrames(60);
            Assert.Equal(Engine.Instance.PlayerSettings.PlayerLightIntensity, player.PlayerLight.intensity, 3);
            Assert.False(player.FreezeLight);
            Assert.True(player.lightController.LightActive);
        }

        [Fact]
        public void DeathParticles_CreatedAtCreatureThenPooledForReuse()
        {
            Boot();
            var prefab = UnityHost.CreatePrefab("pfx_death_poof");
            Engine.ParticleEffects[prefab.name] = prefab.AddComponent<ParticleEffectSettings>();
            var squirrel = Creature<Squirrel>(new Vector3(3f, 0f, 4f));
            squirrel.deathParticles = prefab.name;
            UnityHost.RunFrame();

            squirrel.InstantDeath(true);
            var made = Assert.Single(Object.FindObjectsOfType<ParticleEffectSettings>(), p => p.prefab == prefab);
            Assert.Equal(new Vector3(3f, 0f, 4f), made.transform.position);
            ParticleEffectManager.Instance.RemoveParticleEffect(made);
            Assert.False(made.gameObject.activeSelf);
            Assert.Same(made, ParticleEffectManager.Instance.CreateEffectInWorld(prefab.name, new Vector3(1f, 0f, 1f)));
            Assert.True(made.gameObject.activeSelf);
        }

        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        [Fact]
        public void TimeManager_DayPassesFiringDayEventsThenAdvancesDayAndMoon()
        {
            Boot();
            new GameObject("Lamp").AddComponent<Light>().transform.SetParent(Player.Instance.transform);
            // The witch house's bed-side entrance, where the player wakes after the day ends.
            var chair = new GameObject("chair");
            chair.AddComponent<TransitionEntrance>().EntranceName = Engine.Instance.PlayerSettings.WitchHouseRespawnEntrance;
            Object.DontDestroyOnLoad(chair);
            TimeLightSettings settings = Engine.Instance.TimeLightSettings;
            // Minutes of the day: mid-day at 0.1, lamps at 0.15, concluding at 0.2, end-day audio at 0.25, end at 0.3.
            Set(settings, "midDayTime", 0.1f);
            Set(settings, "lampOnTime", 0.15f);
            Set(settings, "conclusionStartTime", 0.2f);
            Set(settings, "endDayAudioStartTime", 0.25f);
            Set(settings, "totalDayTime", 0.3f);
            settings.DebugTimeScale = 60f; // one second of day time a frame
            TimeManager time = TimeManager.Instance;
            time.Day = 1;
            time.Time = 0f;
            var fired = new List<string>();
            Engine.Instance.Event_MidDayConcluding.AddListener(() => fired.Add("mid:" + time.Time.ToString("0")));
            Engine.Instance.Event_DayConcluding.AddListener(() => fired.Add("concluding:" + time.Time.ToString("0")));
            Engine.Instance.Event_DayEnded.AddListener(() => fired.Add("ended"));
            Engine.Instance.Event_DayStarted.AddListener(() => fired.Add("started"));

            UnityHost.RunFrames(6);
            Assert.Empty(fired);
            UnityHost.RunFrames(2);
            Assert.Equal(new[] { "mid:7" }, fired);
            UnityHost.RunFrames(11);
            Assert.Equal(new[] { "mid:7", "concluding:13", "ended" }, fired);
            Assert.Equal(2, time.Day);
            Assert.True(time.DayEnded);
            UnityHost.RunFrames(600);
            Assert.Equal("started", fired[^1]);
            Assert.Equal(MoonPhase.WaxingCrescent, time.CurrentMoonPhase);
            Assert.Equal(1, fired.FindAll(f => f.StartsWith("mid")).Count);
        }
    }
}
