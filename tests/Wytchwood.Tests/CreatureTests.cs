/*
 * Drives the game through its frame loop to check creatures, spells, gardening, particle pooling,
 * lamps, day time and fishing end to end. Each test calls Boot first. It then builds what it needs
 * with the shared helpers: Creature<T> with an optional JSON behaviour list, NewItem, SpellItem
 * and the static builders in this class. It advances time with UnityHost.RunFrame or RunFrames and
 * asserts on components, animation names and inventory counts. Tests that depend on random picks
 * first seed UnityEngine.Random with InitState, so every run picks the same points. Several waits
 * are loops capped at a fixed number of frames, so a state that never comes fails at the next
 * assert instead of hanging.
 */
using System.Collections.Generic;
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
        [Fact]
        public void Wander_CreatureWalksToAPointInRangeThenIdlesAndStaysPutOffTheNavMesh()
        {
            Boot();
            // Replaces the global generator with one seeded 7, so the wander target is the same on
            // every run and the distance checks below stay repeatable.
            Random.InitState(7);
            var start = new Vector3(10f, 0f, 10f);
            // Wander only, with targets 3 to 4 units away and a fixed 1-second pause between
            // moves.
            var squirrel = Creature<Squirrel>(start, "[{'$type':'Wytchwood.Behaviors.WanderBehavior','MinWanderDistance':3,'MaxWanderDistance':4,'MovePauseTimeMin':1,'MovePauseTimeMax':1}]");
            UnityHost.RunFrames(3);
            var wander = Assert.IsType<Wytchwood.Behaviors.WanderBehavior>(squirrel.GetComponent<UtilityTreeController>().CurrentBehavior);
            Assert.Equal("walk", squirrel.AnimationController.CurrentRoot);
            Vector3 target = wander.GetVariable<Vector3>("WanderPosition");
            // The upper bound is MaxWanderDistance 4 plus a little slack. The lower bound of 0.3
            // is far looser than MinWanderDistance 3, so only a target almost on the start point
            // fails.
            Assert.InRange(Vector3.Distance(start, target), 0.3f, 4.01f);
            // Waits at most 600 frames for an Idle component to appear; the cap turns a creature
            // that never stops into a failed assert rather than a hung test.
            for (int i = 0; i < 600 && squirrel.GetComponent<Idle>() == null; i++)
                UnityHost.RunFrame();
            UnityHost.RunFrames(2);
            // Arrival is accepted up to 0.21 units from the picked point.
            Assert.InRange(Vector3.Distance(target, squirrel.transform.position), 0f, 0.21f);
            Assert.Equal("idle", squirrel.AnimationController.CurrentRoot);

            Vector3 stuck = squirrel.transform.position;
            // Makes a 1-unit box around the resting point Not Walkable, which leaves the creature
            // standing off the nav mesh.
            NavMesh.SetArea(new Bounds(stuck, Vector3.one), NavMesh.GetAreaFromName("Not Walkable"));
            UnityHost.RunFrames(300);
            // Assert.Equal goes through Vector3.Equals, which is exact, unlike the tolerant ==, so
            // any drift at all over the 300 frames fails.
            Assert.Equal(stuck, squirrel.transform.position);
        }

        [Fact]
        public void EatThenSetToDie_EatenFoodGoesWithItsParticlesThenDeathRootPlaysAndDiesOnce()
        {
            Boot();
            var crumbs = UnityHost.CreatePrefab("pfx_crumbs");
            // Registered under the prefab's name, which is the key that the food's
            // onEatenParticles gives below.
            Engine.ParticleEffects[crumbs.name] = crumbs.AddComponent<ParticleEffectSettings>();
            var squirrel = Creature<Squirrel>(Vector3.zero);
            // Gives the eat animation an eat event 0.2 seconds in, which the animation must reach
            // before the food goes.
            squirrel.AnimationController.SkeletonAnimation.skeletonDataAsset.skeletonData.FindAnimation("eat").AddEvent(0.2f, "eat");
            var food = Object.Instantiate(Engine.Items["item_ing_mushroom"]).gameObject.AddComponent<Food>();
            food.transform.position = new Vector3(0.5f, 0f, 0f);
            food.onEatenParticles = crumbs.name;
            // Counts Event_OnDeath calls, to show that the death fires once and only after the
            // death animation has played.
            int deaths = 0;
            squirrel.Event_OnDeath.AddListener(() => deaths++);
            UnityHost.RunFrames(2);
            // The eat action with the food's entity as the AI hands it: the eat event takes the food, with its particles.
            squirrel.SetAction("eat", food.Entity);
            UnityHost.RunFrames(30);
            // Uses == rather than Assert.Null: a destroyed Unity object is still a live reference,
            // but Unity's operator makes it compare equal to null.
            Assert.True(food == null);
            // Exactly one crumbs effect exists, and it sits at the food's spot (0.5, 0, 0), not at
            // the squirrel.
            Assert.Equal(new Vector3(0.5f, 0f, 0f), Assert.Single(Object.FindObjectsOfType<ParticleEffectSettings>(), p => p.prefab == crumbs).transform.position);
            // Called twice on purpose: the counts below show that the second call neither restarts
            // nor doubles the death.
            squirrel.SetToDie();
            squirrel.SetToDie();
            UnityHost.RunFrames(2);
            Assert.Equal("death", squirrel.AnimationController.CurrentRoot);
            Assert.True(squirrel.IsDying);
            // Two frames in, the death has not fired; 40 frames later it has fired once and the
            // creature is destroyed.
            Assert.Equal(0, deaths);
            UnityHost.RunFrames(40);
            Assert.Equal(1, deaths);
            Assert.True(squirrel == null);
        }

        [Fact]
        public void CastHook_RunsSpellActionPuttingCreatureToSleepForItsDuration()
        {
            Boot();
            var squirrel = Creature<Squirrel>(new Vector3(5f, 0f, 5f));
            // A sleep potion whose effect lasts 1 second. Two go in the bag, so the count after
            // the cast shows that exactly one was used.
            SpellItem("item_potion_sleep", SpellEffects.SleepEffect, 1f);
            Inventory bag = Wytch.Inventory;
            Assert.True(InventoryManager.Instance.AddItem(bag, "item_potion_sleep", 2));
            UnityHost.RunFrames(2);

            // Casts from the bag's first sleep-potion slot, with the squirrel as the target.
            Wytch.OnCastTarget(InventoryManager.Instance.GetFirstSlotByName(bag, "item_potion_sleep"), squirrel.gameObject);
            UnityHost.RunFrame();
            Assert.NotNull(squirrel.GetComponent<SleepEffect>());
            Assert.True(squirrel.IsSleeping);
            Assert.Equal("sleep", squirrel.AnimationController.CurrentRoot);
            Assert.Equal(1, Count(bag, "item_potion_sleep"));
            // At one sixtieth of a second per frame, 62 frames is about 1.03 seconds, just past
            // the effect's 1-second length, so the effect has ended and the idle root is back.
            UnityHost.RunFrames(62);
            Assert.Null(squirrel.GetComponent<SleepEffect>());
            Assert.False(squirrel.IsSleeping);
            Assert.Equal("idle", squirrel.AnimationController.CurrentRoot);
        }

        [Fact]
        public void Chicken_FallsAsleepThenWokenPlaysWakeUpAndStandsAgain()
        {
            Boot();
            // The chicken comes from the scene that Boot loads; FindObjectOfType takes the first
            // one found.
            var chicken = Object.FindObjectOfType<Chicken>();
            chicken.SetSleep(true);
            UnityHost.RunFrame();
            // Falling asleep plays first as an action; a second later the root loop is sleep.
            Assert.Equal("fall asleep", chicken.AnimationController.CurrentAction);
            UnityHost.RunFrames(60);
            Assert.Equal("sleep", chicken.AnimationController.CurrentRoot);

            chicken.SetSleep(false);
            UnityHost.RunFrame();
            Assert.Equal("wake up", chicken.AnimationController.CurrentAction);
            UnityHost.RunFrames(60);
            // After waking, the AI may pick either eating or walking, so either root passes.
            Assert.Contains(chicken.AnimationController.CurrentRoot, new[] { "eat", "walk" });
        }

        [Fact]
        public void Flee_TakesOverFromWanderWhenThreatComesInRangeAndRunsAway()
        {
            Boot();
            // Seeded so the wander targets, and with them where the squirrel stands when the wolf
            // arrives, are the same on every run.
            Random.InitState(3);
            // Placed 30 units away, far outside the flee trigger's range of 3, so wander wins at
            // first.
            var wolf = Threat(new Vector3(30f, 0f, 0f));
            // Two behaviours: wander by default, and flee to 5 or 6 units away once an entity with
            // the Predator keyword is within 3.
            var squirrel = Creature<Squirrel>(Vector3.zero, "[{'$type':'Wytchwood.Behaviors.WanderBehavior','MinWanderDistance':1,'MaxWanderDistance':2}," +
                "{'$type':'Wytchwood.Behaviors.FleeBehavior','EntityKeywords':['Predator'],'RetreatMinRange':5,'RetreatMaxRange':6," +
                "'behaviorTriggers':[{'$type':'Wytchwood.ProximityTrigger','EntityKeywordNames':['Predator'],'Range':3}]}]");
            var ai = squirrel.GetComponent<UtilityTreeController>();
            UnityHost.RunFrames(5);
            Assert.IsType<Wytchwood.Behaviors.WanderBehavior>(ai.CurrentBehavior);

            // At 1.5 units the wolf is inside the trigger range of 3, and two frames are enough
            // for flee to take over.
            wolf.transform.position = squirrel.transform.position + new Vector3(1.5f, 0f, 0f);
            UnityHost.RunFrames(2);
            Assert.IsType<Wytchwood.Behaviors.FleeBehavior>(ai.CurrentBehavior);
            UnityHost.RunFrames(180);
            // Three seconds of fleeing must leave more than 4 units between them, a bound set
            // below the 5-to-6 retreat range.
            Assert.True(Vector3.Distance(squirrel.transform.position, wolf.transform.position) > 4f);
        }

        // A garden bed as the scene holds it: a trigger collider, three plant positions and its soil mesh.
        static GardenNode GardenBed(Vector3 at)
        {
            // Kept inactive while it is built. Unity defers Awake and OnEnable of components added
            // to an inactive object until SetActive(true), so GardenNode first runs with its plant
            // list and spots already filled in.
            var go = new GameObject("GardenNode");
            go.SetActive(false);
            go.transform.position = at;
            go.AddComponent<BoxCollider>();
            var soil = new GameObject("Soil").AddComponent<MeshRenderer>();
            // A material without a shader, so the soil renderer has a material at all.
            soil.sharedMaterial = new Material((Shader)null);
            soil.transform.SetParent(go.transform, false);
            var node = go.AddComponent<GardenNode>();
            node.Plants = new List<Plant>();
            node.PlantPositions = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                var spot = new GameObject("Spot" + i).transform;
                spot.SetParent(go.transform, false);
                // Three spots, matching the three plants that one sowing yields in the garden
                // test.
                node.PlantPositions.Add(spot);
            }
            go.SetActive(true);
            return node;
        }

        [Fact]
        public void Garden_SeedPlantedGrowsWhenWateredAndDiesWhenLeftDry()
        {
            Boot();
            // A plant that takes two days to grow, with a single growth condition marked
            // noCondition; the seed item below points at it.
            var plant = NewItem("plant_nightshade").gameObject.AddComponent<Plant>();
            plant.DaysToGrow = 2;
            plant.growthConditions.Add(new GrowthConditions { noCondition = true });
            var seed = NewItem("item_seed_nightshade").gameObject.AddComponent<GardenPlantable>();
            seed.Plant = plant.gameObject;
            Inventory bag = Wytch.Inventory;
            InventoryManager.Instance.AddItem(bag, "item_seed_nightshade", 2);
            // Sowing on day 3 with DaysToGrow 2 makes day 5 the day the watered plants are grown.
            TimeManager.Instance.Day = 3;
            // One unit to the player's right; the next seed.Use sows into this bed.
            var watered = GardenBed(Player.Instance.transform.position + Vector3.right);
            UnityHost.RunFrame();

            seed.Use();
            Assert.True(watered.IsPlanted);
            // One seed fills all three spots with a mound each and uses up one of the two seeds.
            Assert.Equal(3, watered.Plants.Count);
            Assert.All(watered.Plants, p => Assert.Equal(PlantStages.Mound, p.PlantStage));
            Assert.Equal(1, Count(bag, "item_seed_nightshade"));
            // Only this bed is watered; the second one stays dry.
            watered.WaterNode("water");
            // Half a unit to the player's left; the second seed sows this bed.
            var dry = GardenBed(Player.Instance.transform.position + Vector3.left * 0.5f);
            seed.Use();
            Assert.True(dry.IsPlanted);

            // Each day the scene is rebuilt from its saved garden data.
            var wateredData = Save(watered);
            var dryData = Save(dry);
            // Day 4, one day after sowing: the watered bed comes back with three sprouts.
            TimeManager.Instance.Day = 4;
            watered = Load(wateredData);
            Assert.Equal(3, watered.Plants.Count);
            Assert.All(watered.Plants, p => Assert.Equal(PlantStages.Sprout, p.PlantStage));
            // Watered again before the next save, so on day 5 all three plants are grown.
            watered.WaterNode("water");
            wateredData = Save(watered);
            TimeManager.Instance.Day = 5;
            var grown = Load(wateredData).GetComponentsInChildren<Plant>();
            Assert.Equal(3, grown.Length);
            Assert.All(grown, p => Assert.Equal(PlantStages.Grown, p.PlantStage));
            // The dry bed, saved on day 3 and never watered, loads on day 5 with no plants and not
            // planted.
            var dead = Load(dryData);
            Assert.Empty(dead.GetComponentsInChildren<Plant>());
            Assert.False(dead.IsPlanted);

            // A seed sown where plants grew takes root; pulled up as its starter by the spell, the bed takes the next seed too.
            InventoryManager.Instance.AddItem(bag, "item_seed_nightshade", 2);
            // A bed rebuilt from data, reached through one of its grown plants.
            var bed = grown[0].GetComponentInParent<GardenNode>();
            // SetParent with false keeps the local position, so the world position is set
            // afterwards.
            bed.transform.SetParent(new GameObject("Garden").transform, false);
            bed.transform.position = Player.Instance.transform.position;
            seed.Use();
            Assert.True(bed.IsPlanted);
            // An uproot spell item whose DestroyPlantAction clears the bed; cast with no target,
            // it must still succeed.
            var uproot = NewItem("item_spell_uproot").gameObject.AddComponent<Spell>();
            uproot.gameObject.AddComponent<DestroyPlantAction>();
            Assert.True(uproot.Cast(null));
            Assert.False(bed.IsPlanted);
            seed.Use();
            // The cleared bed took a full sowing of three plants again.
            Assert.Equal(3, bed.Plants.Count);
        }

        /// <summary>
        /// Captures the bed into garden data, as a saved scene holds it, then destroys it with
        /// DestroyImmediate, which removes it within this call rather than at the end of the frame.
        /// Load later builds a fresh bed from the data.
        /// </summary>
        static GardenNodeData Save(GardenNode node)
        {
            var data = new GardenNodeData("garden");
            data.InitDataFromObject(new SceneData("scene"), node.gameObject, null, null, false);
            Object.DestroyImmediate(node.gameObject);
            return data;
        }

        /// <summary>
        /// Builds a blank bed at the origin and fills it from the saved data, as a new day's scene
        /// does.
        /// </summary>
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
            Player player = Player.Instance;
            // Counts Event_OnEnableLamp calls, to show the lamp lit exactly once.
            int lit = 0;
            player.Event_OnEnableLamp.AddListener(() => lit++);
            var volume = new GameObject("LampVolume");
            // A 4-unit trigger cube at (20, 0, 20) spans 18 to 22 on x and z; the player's start
            // position is taken to lie outside it.
            volume.transform.position = new Vector3(20f, 0f, 20f);
            var box = volume.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(4f, 4f, 4f);
            volume.AddComponent<LampTriggerVolume>();
            Vector3 outside = player.transform.position;

            player.transform.position = volume.transform.position;
            UnityHost.RunFrames(3);
            // Without the lantern, entering the volume neither lights the lamp nor freezes it.
            Assert.False(player.lightController.LightActive);
            Assert.False(player.FreezeLight);

            player.transform.position = outside;
            UnityHost.RunFrames(2);
            // Adds the firefly lantern named in the engine's special items, then walks back in.
            InventoryManager.Instance.AddItem(player.Character.Inventory, Engine.Instance.SpecialItems.FireflyLantern.name);
            player.transform.position = volume.transform.position;
            UnityHost.RunFrames(3);
            Assert.True(player.lightController.LightActive);
            Assert.True(player.FreezeLight);
            Assert.Equal(1, lit);
            player.transform.position = outside;
            UnityHost.RunFrames(60);
            // Sixty frames after leaving, the light's intensity is back at the configured player
            // value to three decimal places. The light is no longer frozen, but the lamp stays on.
            Assert.Equal(Engine.Instance.PlayerSettings.PlayerLightIntensity, player.PlayerLight.intensity, 3);
            Assert.False(player.FreezeLight);
            Assert.True(player.lightController.LightActive);

            // Using the selected item switches the lamp off.
            player.UseSelectedItem();
            Assert.False(player.lightController.LightActive);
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

            // InstantDeath(true) spawns the death effect at once, at the squirrel's position (3,
            // 0, 4).
            squirrel.InstantDeath(true);
            var made = Assert.Single(Object.FindObjectsOfType<ParticleEffectSettings>(), p => p.prefab == prefab);
            Assert.Equal(new Vector3(3f, 0f, 4f), made.transform.position);
            // Removing pools the effect: it is deactivated, not destroyed, and the next request
            // for the same prefab gets that same instance back, active again.
            ParticleEffectManager.Instance.RemoveParticleEffect(made);
            Assert.False(made.gameObject.activeSelf);
            Assert.Same(made, ParticleEffectManager.Instance.CreateEffectInWorld(prefab.name, new Vector3(1f, 0f, 1f)));
            Assert.True(made.gameObject.activeSelf);

            // A one-shot effect pooled by Update once played out, then removed by its caller: later effects each get their own.
            var puff = UnityHost.CreatePrefab("pfx_puff").AddComponent<ParticleEffectSettings>();
            // DestroyOnComplete together with a non-looping system: the effect ends itself once it
            // has played.
            puff.DestroyOnComplete = true;
            var main = (puff.ParticleSystem = puff.gameObject.AddComponent<ParticleSystem>()).main;
            main.loop = false;
            Engine.ParticleEffects[puff.name] = puff;
            var spent = ParticleEffectManager.Instance.CreateEffectInWorld(puff.name, Vector3.zero);
            // Waits up to 900 frames for Update to deactivate the spent effect.
            for (int i = 0; i < 900 && spent.gameObject.activeSelf; i++)
                UnityHost.RunFrame();
            Assert.False(spent.gameObject.activeSelf);
            // The caller then removes the effect as well. If that put it in the pool a second
            // time, both calls below could return the same instance.
            ParticleEffectManager.Instance.RemoveParticleEffect(spent);
            Assert.NotSame(ParticleEffectManager.Instance.CreateEffectInWorld(puff.name, Vector3.zero), ParticleEffectManager.Instance.CreateEffectInWorld(puff.name, Vector3.zero));
        }

        [Fact]
        public void TimeManager_DayPassesFiringDayEventsThenAdvancesDayAndMoon()
        {
            Boot();
            TimeLightSettings settings = Engine.Instance.TimeLightSettings;
            // Minutes of the day: mid-day at 0.1, lamps at 0.15, concluding at 0.2, end-day audio at 0.25, end at 0.3.
            Scenes.Set(settings, "midDayTime", 0.1f);
            Scenes.Set(settings, "lampOnTime", 0.15f);
            Scenes.Set(settings, "conclusionStartTime", 0.2f);
            Scenes.Set(settings, "endDayAudioStartTime", 0.25f);
            Scenes.Set(settings, "totalDayTime", 0.3f);
            settings.DebugTimeScale = 60f; // one second of day time a frame
            TimeManager time = TimeManager.Instance;
            time.Day = 1;
            time.Time = 0f;
            var fired = new List<string>();
            // Each listener records its event with the day time rounded to whole seconds, which
            // the frame counts below trace.
            Engine.Instance.Event_MidDayConcluding.AddListener(() => fired.Add("mid:" + time.Time.ToString("0")));
            Engine.Instance.Event_DayConcluding.AddListener(() => fired.Add("concluding:" + time.Time.ToString("0")));
            Engine.Instance.Event_DayEnded.AddListener(() => fired.Add("ended"));
            Engine.Instance.Event_DayStarted.AddListener(() => fired.Add("started"));

            // At one second of day time per frame, mid-day at 0.1 minutes is 6 seconds. Nothing
            // has fired after 6 frames; after 8 frames the mid-day event has fired with the time
            // at 7, the first frame past the mark.
            UnityHost.RunFrames(6);
            Assert.Empty(fired);
            UnityHost.RunFrames(2);
            Assert.Equal(new[] { "mid:7" }, fired);
            // Eleven more frames reach frame 19. Concluding fires at 13, the first frame past 12
            // seconds, and the day ends past 18 seconds, which moves Day to 2 with DayEnded set.
            UnityHost.RunFrames(11);
            Assert.Equal(new[] { "mid:7", "concluding:13", "ended" }, fired);
            Assert.Equal(2, time.Day);
            Assert.True(time.DayEnded);
            // Waits up to 600 frames for the started event.
            for (int i = 0; i < 600 && fired[^1] != "started"; i++)
                UnityHost.RunFrame();
            // Once day 2 has started, the moon phase is WaxingCrescent and DayEnded is clear
            // again.
            Assert.Equal(MoonPhase.WaxingCrescent, time.CurrentMoonPhase);
            Assert.False(time.DayEnded);
            // Nineteen frames replay the day with the same timings, end it and move Day to 3.
            UnityHost.RunFrames(19);
            Assert.Equal(new[] { "mid:7", "concluding:13", "ended", "started", "mid:7", "concluding:13", "ended" }, fired);
            Assert.Equal(3, time.Day);
        }
        // A threat the creatures' keyword searches find.
        static GameObject Threat(Vector3 at)
        {
            var wolf = new GameObject("Wolf");
            wolf.transform.position = at;
            // The Predator keyword is what the tests' proximity triggers and flee behaviour name
            // when they look for threats.
            wolf.AddComponent<Entity>().Keywords.Add(Engine.Keywords["Predator"]);
            wolf.AddComponent<SphereCollider>().radius = 0.5f;
            return wolf;
        }

        [Fact]
        public void WarnTree_SequenceAlertsBeforeEachWarnRepeatsItTheSetCountThenMarksTheThreat()
        {
            Boot();
            // 1.5 units away, inside the trigger range of 3 from the start.
            var wolf = Threat(new Vector3(1.5f, 0f, 0f));
            // Exactly two warnings, half a second apart, each with the warn animation.
            var squirrel = Creature<Squirrel>(Vector3.zero, "[{'$type':'Wytchwood.Behaviors.WarnBehavior','MinNumWarnings':2,'MaxNumWarnings':2," +
                "'WarnAnimation':true,'MinWarningDelay':0.5,'MaxWarningDelay':0.5," +
                "'behaviorTriggers':[{'$type':'Wytchwood.ProximityTrigger','EntityKeywordNames':['Predator'],'Range':3}]}]");
            var ai = squirrel.GetComponent<UtilityTreeController>();
            int warns = 0;
            string action = null;
            // Runs until the behaviour's ThreatPosition equals the wolf's position, for at most
            // 240 frames. While no behaviour is current, ?. gives a null Vector3? that is never
            // equal to the position, so the loop goes on.
            for (int i = 0; i < 240 && ai.CurrentBehavior?.GetVariable<Vector3>("ThreatPosition") != wolf.transform.position; i++)
            {
                UnityHost.RunFrame();
                // Counts each switch into the warn action once, however many frames it lasts, and
                // checks that the wolf was already alerted by then.
                if (squirrel.AnimationController.CurrentAction == "warn" && action != "warn")
                {
                    warns++;
                    Assert.NotNull(wolf.GetComponent<Alerted>());
                }
                action = squirrel.AnimationController.CurrentAction;
            }
            Assert.IsType<Wytchwood.Behaviors.WarnBehavior>(ai.CurrentBehavior);
            Assert.Equal(wolf.transform.position, ai.CurrentBehavior.GetVariable<Vector3>("ThreatPosition"));
            Assert.Equal(2, warns);
            // After both warnings the threat is marked and the squirrel has turned hostile.
            Assert.True(squirrel.IsHostile);
        }

        // A spell item whose SpellAction applies the effect for a second, cast on the target as Spell.Cast runs it.
        static void Cast(GameObject target, SpellEffects effect, System.Action<SpellEffectPropertiesHolder> set = null)
        {
            // The item is named after the effect, and the effect lasts 1 second.
            var action = SpellItem("item_spell_" + effect, effect, 1f);
            // Lets a test change the effect's properties, such as severity or radius, before the
            // cast.
            set?.Invoke(action.spellEffectProperty.spellProperties);
            Assert.True(action.GetComponent<Spell>().Cast(target));
        }

        [Fact]
        public void SpellEffects_StopSlowTeleportDropShapeshiftChangeTheCreatureThenRevert()
        {
            Boot();
            // Seeded so the teleport spot and the dropped item are the same on every run.
            Random.InitState(5);
            var squirrel = Creature<Squirrel>(new Vector3(5f, 0f, 5f));
            // A two-slot bag of its own, so the drop effect has items to drop.
            var bag = squirrel.gameObject.AddComponent<Inventory>();
            bag.Slots = new List<InventorySlot> { new InventorySlot(), new InventorySlot() };
            UnityHost.RunFrames(2);
            InventoryManager.Instance.AddItem(bag, "item_ing_twig", 2);
            // Sends the squirrel 10 units east, so stopping and resuming show along x.
            squirrel.NavMeshAgent.SetDestination(new Vector3(15f, 0f, 5f));

            Cast(squirrel.gameObject, SpellEffects.StopEffect);
            UnityHost.RunFrame();
            Vector3 at = squirrel.transform.position;
            // While stopped, it has not moved at all 30 frames later, by exact Equals.
            UnityHost.RunFrames(30);
            Assert.Equal(at, squirrel.transform.position);
            // After 90 frames in all, past the 1-second effect, the effect is gone and the walk
            // east has resumed.
            UnityHost.RunFrames(60);
            Assert.Null(squirrel.GetComponent<StopEffect>());
            Assert.True(squirrel.transform.position.x > at.x + 0.5f);

            Cast(squirrel.gameObject, SpellEffects.SlowEffect, p => p.severity = 0.25f);
            // Severity 0.25 sets the movement multiplier straight to 0.25.
            Assert.Equal(0.25f, squirrel.movementMultiplier);
            UnityHost.RunFrames(30);
            // Halfway through the second, the multiplier has risen to between 0.55 and 0.7; a
            // linear climb from 0.25 to 1 would be at 0.625 at that point.
            Assert.InRange(squirrel.movementMultiplier, 0.55f, 0.7f);
            UnityHost.RunFrames(32);
            Assert.Null(squirrel.GetComponent<SlowEffect>());
            // After 62 frames in all, just past the second, the effect is gone and speed is back
            // at 1.
            Assert.Equal(1f, squirrel.movementMultiplier);

            at = squirrel.transform.position;
            Cast(squirrel.gameObject, SpellEffects.TeleportEffect, p => p.radius = 3f);
            // Radius 3 moves the squirrel somewhere within 3 units, but not to where it stood.
            Assert.InRange(Vector3.Distance(at, squirrel.transform.position), 0.1f, 3f);

            int twigs = Object.FindObjectsOfType<InventoryItem>().Length;
            Cast(squirrel.gameObject, SpellEffects.DropRandomEffect);
            Assert.Equal(1, Count(bag, "item_ing_twig"));
            // One twig leaves the bag, and one more item exists in the world.
            Assert.Equal(twigs + 1, Object.FindObjectsOfType<InventoryItem>().Length);

            // Another squirrel far off supplies the shape to take; only the variable is called
            // wolf.
            var wolf = Creature<Squirrel>(new Vector3(40f, 0f, 40f));
            var own = squirrel.GetComponentInChildren<SkeletonAnimation>().skeletonDataAsset;
            var keywords = squirrel.Entity.Keywords;
            Cast(squirrel.gameObject, SpellEffects.ShapeShiftEffect, p =>
            {
                p.targetEntity = wolf.gameObject;
                p.keywordsToAssume.Add(Engine.Keywords["Predator"]);
            });
            // While shifted, the squirrel uses the other creature's skeleton data and has only the
            // Predator keyword.
            Assert.Same(wolf.GetComponentInChildren<SkeletonAnimation>().skeletonDataAsset, squirrel.GetComponentInChildren<SkeletonAnimation>().skeletonDataAsset);
            Assert.Equal("Predator", Assert.Single(squirrel.Entity.Keywords).name);
            UnityHost.RunFrames(62);
            Assert.Null(squirrel.GetComponent<ShapeShiftEffect>());
            Assert.Same(own, squirrel.GetComponentInChildren<SkeletonAnimation>().skeletonDataAsset);
            // Assert.Same: reverting restores the very keyword list the squirrel had, not a copy
            // of it.
            Assert.Same(keywords, squirrel.Entity.Keywords);
        }

        [Fact]
        public void Puppet_PlacedPuppetIsSteeredWhilePlayerStandsThenRecalledAsItem()
        {
            Boot(wakeUp: true);
            Inventory bag = Wytch.Inventory;
            InventoryManager.Instance.AddItem(bag, "item_spell_puppet", 1, 0);
            // Press(6, 120) uses the item and places the puppet. Afterwards exactly one
            // remote-controlled character exists, the item is gone, the recall prompt shows and
            // the camera follows the puppet.
            Press(6, 120);
            var controlled = Assert.Single(Object.FindObjectsOfType<RemoteControlledCharacter>());
            Assert.Equal(0, Count(bag, "item_spell_puppet"));
            Assert.True(UIGame.Instance.puppetRecallPrompt.activeSelf);
            Assert.Same(controlled.transform, WytchCamera.Instance.characterToFollow);
            Vector3 home = Player.Instance.transform.position;
            // Holding axis 0 at 1 for 60 frames moves only the puppet east; the witch stays
            // exactly where she was.
            Input0.SetAxis(0, 1f);
            UnityHost.RunFrames(60);
            Input0.SetAxis(0, 0f);
            Assert.True(controlled.transform.position.x > home.x + 1f);
            Assert.Equal(home, Player.Instance.transform.position);

            // The press that recalls it does not also place it again: a second later it is still in the bag and the witch walks.
            Press(6, 60);
            // The recall destroys the puppet, returns the item and hides the prompt.
            Assert.True(controlled == null);
            Assert.Empty(Object.FindObjectsOfType<RemoteControlledCharacter>());
            Assert.Equal(1, Count(bag, "item_spell_puppet"));
            Assert.False(UIGame.Instance.puppetRecallPrompt.activeSelf);
            // With control back, the same axis now walks the witch east.
            Input0.SetAxis(0, 1f);
            UnityHost.RunFrames(30);
            Assert.True(Player.Instance.transform.position.x > home.x + 0.5f);
        }

        [Fact]
        public void FearWard_PlacedWardFearsCreaturesInItsAreaButNotTheCasterUntilTheyLeave()
        {
            Boot();
            var item = NewItem("item_fear_ward").gameObject.AddComponent<Spell>();
            // A placed spell with a 2-unit trigger sphere; creatures inside it are feared for half
            // a second.
            item.CastStyle = CastStyle.PLACE;
            var area = item.gameObject.AddComponent<SphereCollider>();
            area.isTrigger = true;
            area.radius = 2f;
            item.gameObject.AddComponent<FearWard>().FearDuration = 0.5f;
            Inventory bag = Wytch.Inventory;
            InventoryManager.Instance.AddItem(bag, "item_fear_ward");
            Vector3 away = Player.Instance.transform.position + new Vector3(10f, 0f, 0f);
            var squirrel = Creature<Squirrel>(away);
            // A kinematic Rigidbody lets the squirrel take part in trigger contacts with the ward;
            // Unity needs a Rigidbody on one side of such a contact.
            squirrel.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            UnityHost.RunFrame();

            // Places the ward from the bag; the single active FearWard is the one just placed.
            Wytch.OnPlace(InventoryManager.Instance.GetFirstSlotByName(bag, "item_fear_ward"));
            var ward = Assert.Single(Object.FindObjectsOfType<FearWard>(), w => w.IsActive);
            // The squirrel, 10 units off, is outside the area, and the witch who placed the ward
            // is not feared.
            UnityHost.RunFrames(2);
            Assert.Null(squirrel.GetComponent<Feared>());
            Assert.Null(Player.Instance.GetComponent<Feared>());

            // One unit from the ward, inside its 2-unit radius.
            squirrel.transform.position = ward.transform.position + new Vector3(1f, 0f, 0f);
            UnityHost.RunFrames(60);
            // The Feared component names the ward as its source.
            Assert.Same(ward.gameObject, squirrel.GetComponent<Feared>().FearSource);
            Assert.Null(Player.Instance.GetComponent<Feared>());
            squirrel.transform.position = away;
            // The fear lasts after the squirrel leaves. A third of a second later it remains; by
            // two thirds of a second, past the 0.5-second FearDuration, it is gone.
            UnityHost.RunFrames(20);
            Assert.NotNull(squirrel.GetComponent<Feared>());
            UnityHost.RunFrames(20);
            Assert.Null(squirrel.GetComponent<Feared>());
        }

        /// <summary>
        /// A rigid body without gravity under the given parent; SetParent with false keeps local
        /// coordinates, so the world position is set afterwards.
        /// </summary>
        static GameObject Body(string name, Transform parent, Vector3 at)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = at;
            go.AddComponent<Rigidbody>().useGravity = false;
            return go;
        }

        [Fact]
        public void Fishing_BaitOnWaterHooksFishWhoseStaminaRunsOutUnderTensionThenCatchSpawnsFromTable()
        {
            Boot();
            Player player = Player.Instance;
            Vector3 water = player.transform.position + new Vector3(0f, 0f, 6f);
            // A 10 by 8 water area centred 6 units ahead of the player on z.
            NavMesh.SetArea(new Bounds(water, new Vector3(10f, 1f, 8f)), NavMesh.GetAreaFromName("Water"));
            new GameObject("GroundRenderer").AddComponent<GroundRenderer>();
            var manager = new GameObject("FishingManager").AddComponent<FishingManager>();
            manager.FishingSplashPrefab = UnityHost.CreatePrefab("splash");
            manager.StaminaLowerRate = 2f;
            // The shore: a fishable area around the player, its body of water stocked for the bait.
            var shore = new GameObject("Shore");
            shore.transform.position = player.transform.position;
            var box = shore.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(20f, 4f, 20f);
            var area = shore.AddComponent<Area>();
            area.AreaName = "shore";
            area.Tags.Add("fishable");
            var worm = UnityHost.CreatePrefab("bait_worm");
            UnityHost.RegisterResource("Entities/items/Placeholder_Fishing/Items/bait_worm", worm);
            var table = ScriptableObject.CreateInstance<FishingLootTable>();
            // The table's only entry: worm bait catches trout.
            table.fishes.Add(new FishingCells { BaitObject = worm, FishObject = NewItem("item_fish_trout").gameObject });
            // The scene's single body of water links the shore area to that table.
            Engine.Instance.CurrentSceneProperties.bodyOfWater = new List<FishingSpot> { new FishingSpot { fishingAreasConnectedToWater = { area }, table = table } };
            UnityHost.RunFrames(3);
            // Looks for a fishing spot for the worm bait from where the player stands.
            player.gameObject.AddComponent<FishingSpotFinder>().FindSpot("bait_worm");

            // The bait as it lands: graphics, the underwater eye the player steers and the hook the fish bites.
            var bait = new GameObject("Bait");
            // Built inactive, like the garden bed, so FishBait first runs only after every part is
            // assigned.
            bait.SetActive(false);
            bait.transform.position = water;
            var fishBait = bait.AddComponent<FishBait>();
            bait.AddComponent<Throwable>();
            fishBait.GraphicsObj = new GameObject("Graphics");
            fishBait.GraphicsObj.transform.SetParent(bait.transform, false);
            fishBait.UnderwaterEyeObj = Body("Eye", bait.transform, water);
            fishBait.EyeBody = fishBait.UnderwaterEyeObj.GetComponent<Rigidbody>();
            fishBait.UnderwaterHookObj = Body("Hook", bait.transform, water);
            // The hook carries the FishBait keyword that the fish's proximity trigger looks for.
            fishBait.UnderwaterHookObj.AddComponent<Entity>().Keywords.Add(Engine.Keywords["FishBait"]);
            fishBait.UnderwaterHookObj.AddComponent<SphereCollider>().radius = 0.2f;
            fishBait.LineRenderer = bait.AddComponent<LineRenderer>();
            bait.SetActive(true);
            UnityHost.RunFrames(2);
            // Once active, the bait is the manager's current bait and day time is frozen.
            Assert.Same(fishBait, manager.FishBait);
            Assert.True(TimeManager.Instance.IsTimeFrozen);

            // Three units from the bait, within the trigger range of 5, with a lunge of 1.
            var fish = Creature<FishCharacter>(water + new Vector3(0f, 0f, 3f), "[{'$type':'Wytchwood.Behaviors.FishEatBaitBehavior','LungeDistance':1," +
                "'behaviorTriggers':[{'$type':'Wytchwood.ProximityTrigger','EntityKeywordNames':['FishBait'],'Range':5}]}]");
            fish.gameObject.AddComponent<Rigidbody>().useGravity = false;
            var stamina = fish.gameObject.AddComponent<Stamina>();
            // Waits up to 300 frames for the bite.
            for (int i = 0; i < 300 && !manager.IsHooked; i++)
                UnityHost.RunFrame();
            Assert.True(fish.IsHooked);
            Assert.Same(fish, manager.FishCharacter);
            // Once the fish is hooked, the hook has no keywords left.
            Assert.Empty(fishBait.UnderwaterHookObj.GetComponent<Entity>().Keywords);

            // The player pulls the eye away until the line is taut: the fish tires and is caught.
            fishBait.UnderwaterEyeObj.transform.position = fishBait.UnderwaterHookObj.transform.position + new Vector3(2.5f, 0f, 0f);
            // With the eye 2.5 units from the hook, 20 frames of tension lower the fish's stamina
            // but do not yet catch it.
            UnityHost.RunFrames(20);
            Assert.True(stamina.Percent < 1f);
            Assert.False(fish.IsCaught);
            // Up to 120 more frames until stamina has fallen to the catch threshold.
            for (int i = 0; i < 120 && !fish.IsCaught; i++)
                UnityHost.RunFrame();
            Assert.True(fish.IsCaught);
            Assert.InRange(stamina.Percent, 0f, manager.StaminaCatchThreshold);

            // Interact lands the catch: the fish object goes, fishing ends, time runs again and a
            // trout item from the table exists in the world.
            Input0.SetButton(RewiredActions.INTERACT, true);
            UnityHost.RunFrames(2);
            Assert.True(fish == null);
            Assert.False(manager.IsFishing);
            Assert.False(TimeManager.Instance.IsTimeFrozen);
            Assert.Contains(Object.FindObjectsOfType<InventoryItem>(), i => i.name == "item_fish_trout");
        }
    }
}
