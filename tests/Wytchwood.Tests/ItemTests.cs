/*
 * Exercises the example game's item systems end to end on the engine that GameTest resets, with
 * the witch's house booted and the witch awake before every test. The tests drive the game through
 * frames, button presses, UI events and direct manager calls, then assert on inventories, focus,
 * targets and spawned objects. Scene copies of an item are told apart from the registered prefabs
 * by InWorld. Many tests snapshot that list first and compare with Except, so they see only what a
 * step spawned. Chest and Table build containers and loot tables in code, while creatures and item
 * prefabs come from the base helpers.
 */
using System.Collections.Generic;
using System.Linq;
using MBEvents;
using Rewired;
using UnityEngine;
using Xunit;

namespace Wytchwood.Tests
{
    // Jobs 10-15, 17, 21, 37: targeting, pickup, inventories, containers, crafting, spells, loot, damage, generators.
    public class ItemTests : GameTest
    {
        /// <summary>
        /// These are keys into Engine.Items and the names that InventoryManager counts by. The
        /// tests index Engine.Items with them directly, so each must already be registered by the
        /// boot.
        /// </summary>
        const string Twig = "item_ing_twig", Mushroom = "item_ing_mushroom", Lantern = "item_tool_fireflyLamp", Protection = "item_spell_protection";

        /// <summary>
        /// Most tests assert on the player's target, inventories or input, so each starts with the
        /// witch awake and in control. The wake-up loop in Boot stops after at most 600 frames.
        /// </summary>
        public ItemTests()
        {
            Boot(wakeUp: true);
        }

        /// <summary>
        /// An object counts when its name equals the item name and it isn't one of the prefab
        /// values held in Engine.Items. The prefabs share the item's name, so without that check
        /// every count would include them.
        /// </summary>
        static List<InventoryItem> InWorld(string item) =>
            Object.FindObjectsOfType<InventoryItem>().Where(i => i.name == item && !Engine.Items.ContainsValue(i)).ToList();

        /// <summary>
        /// Example: Chest(3, Mushroom, 3) gives a one-row, three-column container whose inventory
        /// holds three mushrooms. Two frames run before it is returned, so the new components have
        /// run frames before the caller interacts with them.
        /// </summary>
        static Inventory Chest(int slots, string item = null, int quantity = 0)
        {
            var go = new GameObject("chest");
            go.AddComponent<Entity>().DisplayName = "Chest";
            var inventory = go.AddComponent<Inventory>();
            // Each slot is made with the parameterless constructor, unlike the villager's pouch
            // below, which passes its owner and index.
            inventory.Slots = Enumerable.Range(0, slots).Select(i => new InventorySlot()).ToList();
            var container = go.AddComponent<ItemContainer>();
            container.UINumColumns = slots;
            container.UINumRows = 1;
            if (item != null)
                InventoryManager.Instance.AddItem(inventory, item, quantity);
            UnityHost.RunFrames(2);
            return inventory;
        }

        [Fact]
        public void Target_NearestInteractableIsTargetedAndFarOneWalkedTo()
        {
            // The twigs are sorted by distance to the witch. After five frames, the nearest one
            // must be the player's target and the only mesh that RenderHighlight outlines.
            var twigs = InWorld(Twig).OrderBy(t => Vector3.Distance(t.transform.position, Wytch.transform.position)).ToList();
            UnityHost.RunFrames(5);
            Assert.Equal(twigs[0].Entity, Player.Instance.TargetEntity);
            var highlight = Camera.main.GetComponent<Wytchwood.Render.RenderHighlight>();
            // highlightMeshes is private, so it is read by reflection. A rename or a type other
            // than List<MeshFilter> breaks this line.
            var outlined = (List<MeshFilter>)highlight.GetType().GetField("highlightMeshes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(highlight);
            Assert.Same(twigs[0].GetComponent<MeshFilter>(), Assert.Single(outlined));

            // The witch is warped eight units along z from that twig. Running the interact event
            // from there must leave her walking to interact instead of acting in place.
            Wytch.NavMeshAgent.Warp(twigs[0].transform.position + new Vector3(0f, 0f, 8f));
            UnityHost.RunFrames(2);
            Player.Instance.Event_OnInteractButtonDown.Run();
            Assert.True(Player.Instance.IsMovingToInteract);
        }

        [Fact]
        public void PickUp_IngredientGoesToHiddenInventoryToolToToolInventory()
        {
            // The boot target is taken to be a twig. Pressing interact, with 120 frames to play
            // out, must add exactly one twig to the hidden inventory and destroy the picked
            // object, which Unity's overloaded == then reports as null.
            var twig = Player.Instance.TargetEntity;
            int before = Count(Wytch.HiddenPlayerInventory, Twig);
            Press(RewiredActions.INTERACT, 120);
            Assert.Equal(before + 1, Count(Wytch.HiddenPlayerInventory, Twig));
            Assert.True(twig == null);
            Assert.True(Player.Instance.itemGetPFX.isPlaying);

            // A lantern copy is picked up through InteractionManager directly. After two frames it
            // must be in Wytch.Inventory and not in the hidden inventory, unlike the twig.
            var lantern = Object.Instantiate(Engine.Items[Lantern]);
            Assert.True(InteractionManager.Instance.Interact(Wytch.gameObject, lantern.gameObject, false));
            UnityHost.RunFrames(2);
            Assert.Equal(1, Count(Wytch.Inventory, Lantern));
            Assert.Equal(0, Count(Wytch.HiddenPlayerInventory, Lantern));
        }

        [Fact]
        public void AddItem_StacksByMaxStackAndDropsOverflow()
        {
            // MaxStack is lowered on the registered prefab, so it holds for every lantern for the
            // rest of this test. Trace with two slots: adding 2 fills slot 0 and adding 1 opens
            // slot 1, giving [2, 1]. Only one more fits, so CanAddItem for 2 is false.
            Engine.Items[Lantern].MaxStack = 2;
            var chest = Chest(2);
            InventoryManager.Instance.AddItem(chest, Lantern, 2);
            InventoryManager.Instance.AddItem(chest, Lantern, 1);
            Assert.Equal(new[] { 2, 1 }, chest.Slots.Select(s => s.Quantity));
            Assert.False(InventoryManager.Instance.CanAddItem(chest, Lantern, 2));

            // Two more lanterns don't fit, and the slots stay at [2, 1]. Both lanterns appear in
            // the world, so none of the overflow was stored.
            InventoryManager.Instance.AddItem(chest, Lantern, 2);
            Assert.Equal(new[] { 2, 1 }, chest.Slots.Select(s => s.Quantity));
            Assert.Equal(2, InWorld(Lantern).Count);

            var removed = new List<InventoryItem>();
            // The listener sees the registered prefab from Engine.Items, not a copy. Removing one
            // from slot 1 must fire the event exactly once.
            InventoryManager.Event_ItemRemoved.AddListener((item, inventory, quantity) => removed.Add(item));
            InventoryManager.Instance.RemoveQuantityFromSlot(chest.Slots[1], 1);
            Assert.Equal(new[] { Engine.Items[Lantern] }, removed);
        }

        [Fact]
        public void ConsoleSpawnItem_PutsItemAtPlayerAndRejectsUnknownName()
        {
            var lines = new List<string>();
            // Console output is captured so the rejection message can be found.
            MBConsole.LineAdded += (line, color) => lines.Add(line);
            var scene = InWorld(Mushroom);
            // Toadstool matches no item and must log the not-found message. "Mushroom", a display
            // name rather than the item_ing_ name, must spawn exactly one new mushroom, placed at
            // the witch's position.
            MBConsole.ExecuteLine("console_SpawnItem Toadstool");
            MBConsole.ExecuteLine("console_SpawnItem Mushroom");
            Assert.Contains(lines, l => l.Contains("No item display name found"));
            var spawned = InWorld(Mushroom).Except(scene).ToList();
            Assert.Single(spawned);
            Assert.Equal(Wytch.transform.position, spawned[0].transform.position);
        }

        [Fact]
        public void Container_VillagerTakesItemsFromStorage()
        {
            var chest = Chest(3, Mushroom, 3);
            // Creature adds no Inventory, so the plain Character is given a one-slot pouch below.
            var villager = Creature<Character>(Vector3.zero);
            UnityHost.RunFrames(2);
            var pouch = villager.gameObject.AddComponent<Inventory>();
            pouch.Slots = new List<InventorySlot> { new InventorySlot(pouch, 0) };
            // The pouch is written into the character's private inventory field by reflection, so
            // renaming that field breaks this test.
            villager.GetType().GetField("inventory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(villager, pouch);
            var take = villager.gameObject.AddComponent<TakeItemFromStorage>();
            take.ItemName = Mushroom;
            take.Quantity = 2;

            // With TakeItemFromStorage asking for two, the villager's interaction must move two of
            // the chest's three mushrooms: 3 - 2 leaves 1 in the chest and 2 in the pouch.
            Assert.True(InteractionManager.Instance.Interact(villager.gameObject, chest.gameObject));
            Assert.Equal(1, Count(chest, Mushroom));
            Assert.Equal(2, Count(pouch, Mushroom));
        }

        [Fact]
        public void StoragePanel_OpenedChestGivesToolToItemBarAndIngredientToSackThenClosedLeavesItemBarItsButtons()
        {
            // This is the first container found in the booted scene. Later steps treat it as the
            // six-slot chest that holds a lantern.
            var chest = Object.FindObjectOfType<ItemContainer>().Inventory;
            InventoryManager.Instance.AddItem(chest, Mushroom, 3);
            int mushrooms = Count(Wytch.HiddenPlayerInventory, Mushroom);
            // Opening it must put focus on CONTAINER, show this chest in the storage panel and
            // play the OpenContainer clip.
            Assert.True(InteractionManager.Instance.Interact(Wytch.gameObject, chest.gameObject));
            UnityHost.RunFrames(2);
            Assert.Equal(Focus.CONTAINER, UIManager.Instance.Focus);
            Assert.Same(chest, UIContainer.Instance.StoragePanel.Inventory);
            Assert.Equal("OpenContainer", UIContainer.Instance.GetComponent<AudioSource>().clip.name);

            // Confirm on the starting slot takes the lantern into Wytch.Inventory once 60 frames
            // have passed. Two steps right reach the stack of three mushrooms added above, and
            // confirming takes all three into the hidden inventory.
            UIManager.Instance.Event_InputConfirm.Run();
            UnityHost.RunFrames(60);
            Assert.Equal(1, Count(Wytch.Inventory, Lantern));
            UIManager.Instance.Event_InputSelectRight.Run();
            UIManager.Instance.Event_InputSelectRight.Run();
            UIManager.Instance.Event_InputConfirm.Run();
            Assert.Equal(mushrooms + 3, Count(Wytch.HiddenPlayerInventory, Mushroom));

            // After cancel returns focus to the game, pressing action 115 must leave the item
            // bar's selection at slot 1. This shows the bar still answers its buttons once the
            // panel has closed.
            Press(Rewired.ActionID.UICancel);
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
            Press(115);
            Assert.Equal(1, ItemBar.Instance.SelectedSlotIndex);

            // The one storage panel, left on the 6-slot chest's last slot, opens a 3-slot chest on a slot it has.
            UnityHost.RunFrames(30);
            Assert.True(InteractionManager.Instance.Interact(Wytch.gameObject, chest.gameObject));
            UnityHost.RunFrames(2);
            // One step down from where the panel was left lands on index 5. Cancel with 30 frames
            // then closes it before the smaller chest opens.
            UIManager.Instance.Event_InputSelectDown.Run();
            Assert.Equal(5, UIContainer.Instance.StoragePanel.SelectedSlotIndex);
            Press(Rewired.ActionID.UICancel, 30);
            var small = Chest(3, Mushroom, 3);
            Assert.True(InteractionManager.Instance.Interact(Wytch.gameObject, small.gameObject));
            UnityHost.RunFrames(2);
            // Down then confirm in the small chest must still take its three mushrooms. The total
            // mushrooms + 6 is the three from the big chest plus these three.
            UIManager.Instance.Event_InputSelectDown.Run();
            UIManager.Instance.Event_InputConfirm.Run();
            Assert.Equal(mushrooms + 6, Count(Wytch.HiddenPlayerInventory, Mushroom));
        }

        [Fact]
        public void Sack_ConfirmMovesItemFromItemBarToToolInventory()
        {
            // The lantern goes into Wytch.Inventory, and opening the sack must move focus to SACK.
            InventoryManager.Instance.AddItem(Wytch.Inventory, Lantern, 1, 0);
            UIGame.Instance.UIEvent_Inventory();
            UnityHost.RunFrames(2);
            Assert.Equal(Focus.SACK, UIManager.Instance.Focus);

            // Confirm picks up the selected lantern, down moves to the tool inventory, and confirm
            // places it there, emptying it from Wytch.Inventory. Cancel must then give focus back
            // to the game.
            UIManager.Instance.Event_InputConfirm.Run();
            UIManager.Instance.Event_InputSelectDown.Run();
            UIManager.Instance.Event_InputConfirm.Run();
            Assert.Equal(0, Count(Wytch.Inventory, Lantern));
            Assert.Equal(1, Count(Wytch.PlayerToolInventory, Lantern));

            UIManager.Instance.Event_InputCancel.Run();
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
        }

        [Fact]
        public void Craft_BookCraftsTheRecipeHeldRefusesWhenShortAndCancelGivesBackTheWalk()
        {
            InventoryManager.Instance.AddItem(Wytch.HiddenPlayerInventory, Twig, 1);
            InventoryManager.Instance.AddItem(Wytch.HiddenPlayerInventory, Mushroom, 1);
            // twigs is read after one twig is added. The expected twigs - 2 after crafting shows
            // the recipe takes two twigs, and the mushroom count must fall to zero.
            int twigs = Count(Wytch.HiddenPlayerInventory, Twig);
            Wytch.DiscoveredRecipes.Add(Lantern);

            Press(3, 30);
            Assert.Equal(Focus.NEWCRAFTING, UIManager.Instance.Focus);
            Input0.SetButton(ActionID.UIConfirm, true); // held until the craft completes
            // Confirm is held for 90 frames and then released for another 90 before the counts are
            // checked.
            UnityHost.RunFrames(90);
            Input0.SetButton(ActionID.UIConfirm, false);
            UnityHost.RunFrames(90);
            Assert.Equal(twigs - 2, Count(Wytch.HiddenPlayerInventory, Twig));
            Assert.Equal(0, Count(Wytch.HiddenPlayerInventory, Mushroom));
            Assert.Equal(1, Count(Wytch.Inventory, Lantern));

            // A second confirm with too few ingredients must not craft: the twig count and the
            // single lantern stay the same.
            Press(ActionID.UIConfirm, 90);
            Assert.Equal(twigs - 2, Count(Wytch.HiddenPlayerInventory, Twig));
            Assert.Equal(1, Count(Wytch.Inventory, Lantern));

            // After cancel, full input on axis 0 for 30 frames must carry the witch more than half
            // a unit along x. This shows the crafting screen gave movement back.
            Press(ActionID.UICancel, 30);
            Assert.Equal(Focus.GAME, UIManager.Instance.Focus);
            var at = Wytch.transform.position;
            Input0.SetAxis(0, 1f);
            UnityHost.RunFrames(30);
            Assert.True(Wytch.transform.position.x > at.x + 0.5f);

            // With the sack's twigs gone, two twigs split over two stacks of the item bar still make the recipe.
            Input0.SetAxis(0, 0f);
            // Removing twigs - 2 empties the hidden twigs. With MaxStack 1, the two added twigs
            // take separate slots of Wytch.Inventory, and one mushroom is restocked. Crafting from
            // that split supply must still yield a second lantern, so the total is 2.
            InventoryManager.Instance.RemoveQuantityFromSlotByName(Wytch.HiddenPlayerInventory, Twig, twigs - 2);
            Engine.Items[Twig].MaxStack = 1;
            InventoryManager.Instance.AddItem(Wytch.Inventory, Twig, 1);
            InventoryManager.Instance.AddItem(Wytch.Inventory, Twig, 1);
            InventoryManager.Instance.AddItem(Wytch.HiddenPlayerInventory, Mushroom, 1);
            Press(3, 30);
            Input0.SetButton(ActionID.UIConfirm, true);
            UnityHost.RunFrames(90);
            Input0.SetButton(ActionID.UIConfirm, false);
            UnityHost.RunFrames(90);
            Assert.Equal(2, Count(Wytch.Inventory, Lantern));
        }

        [Fact]
        public void PickUp_RecipeItemTeachesItsRecipeAndIngredientRecipes()
        {
            // Dust is an ingredient whose recipe needs a twig, and the potion's recipe needs dust.
            // Picking up a potion copy must add both names to DiscoveredRecipes, so learning
            // reaches at least one level of ingredients.
            var dust = NewItem("item_ing_dust", true);
            dust.gameObject.AddComponent<Recipe>().RequiredIngredients.Add(Engine.Items[Twig].gameObject);
            var potion = NewItem("item_potion");
            potion.gameObject.AddComponent<Recipe>().RequiredIngredients.Add(dust.gameObject);
            var found = Object.Instantiate(potion);
            InteractionManager.Instance.Interact(Wytch.gameObject, found.gameObject, false);
            UnityHost.RunFrames(2);
            Assert.Contains("item_potion", Wytch.DiscoveredRecipes);
            Assert.Contains("item_ing_dust", Wytch.DiscoveredRecipes);
        }

        [Fact]
        public void CastSpell_ItemBarSpellCastByPrimaryButtonAndSpellCastAtCreaturePutsEffectOnItForDuration()
        {
            // Two protection spells go into Wytch.Inventory. Pressing action 6 with 90 frames must
            // put a ProtectionEffect on the witch and use up one of them.
            InventoryManager.Instance.AddItem(Wytch.Inventory, Protection, 2, 0);
            Press(6, 90);
            Assert.NotNull(Wytch.GetComponent<ProtectionEffect>());
            Assert.Equal(1, Count(Wytch.Inventory, Protection));

            // The sleep spell is built in code with a 2-second duration and CAST style. Two go
            // into the tool inventory, and a creature one unit to the witch's right becomes her
            // target after two frames.
            SpellItem("item_spell_sleep", SpellEffects.SleepEffect, 2f).GetComponent<Spell>().CastStyle = CastStyle.CAST;
            InventoryManager.Instance.AddItem(Wytch.PlayerToolInventory, "item_spell_sleep", 2);
            var slot = InventoryManager.Instance.GetFirstSlotByName(Wytch.PlayerToolInventory, "item_spell_sleep");
            var rabbit = Creature<Character>(Wytch.transform.position + Vector3.right);
            UnityHost.RunFrames(2);
            Assert.Same(rabbit.Entity, Player.Instance.TargetEntity);

            // SetAction with the spellcast animation, the slot and the target starts the cast.
            // Thirty frames later the rabbit must carry SleepEffect and be sleeping, and the slot
            // must hold one spell.
            Wytch.AnimationController.SetAction("spellcast_front", slot, Player.Instance.TargetEntity.gameObject);
            UnityHost.RunFrames(30);
            Assert.NotNull(rabbit.GetComponent<SleepEffect>());
            Assert.True(rabbit.IsSleeping);
            Assert.Equal(1, slot.Quantity);

            // These 150 further frames must outlast the 2-second duration. By then the effect has
            // been removed and the rabbit is awake again.
            UnityHost.RunFrames(150);
            Assert.Null(rabbit.GetComponent<SleepEffect>());
            Assert.False(rabbit.IsSleeping);
        }

        LootTable Table(params LootTableEntry[] entries)
        {
            // The entries are wrapped in a fresh LootTable asset in the order given.
            var table = ScriptableObject.CreateInstance<LootTable>();
            table.Entries = entries.ToList();
            return table;
        }

        [Fact]
        public void LootDrop_SpawnsEntriesByChanceAndConditions()
        {
            var rabbit = Creature<Character>(new Vector3(10f, 0f, 10f));
            UnityHost.RunFrames(2);
            var loot = rabbit.gameObject.AddComponent<Loot>();
            // The mushroom entry has chance 1 but its condition requires the owner to be asleep.
            // The lantern entry has chance 0 and no conditions, so it must never drop.
            loot.LootTable = Table(
                new LootTableEntry { Item = Engine.Items[Mushroom].gameObject, NumToSpawn = 1, Chance = 1f, Conditions = new List<DropCondition> { ScriptableObject.CreateInstance<DropIfSleeping>() } },
                new LootTableEntry { Item = Engine.Items[Lantern].gameObject, NumToSpawn = 1, Chance = 0f, Conditions = new List<DropCondition>() });

            var scene = InWorld(Mushroom);
            // While the rabbit is awake, Drop must return false and spawn nothing.
            Assert.False(LootManager.Instance.Drop(rabbit.transform.position, loot, rabbit.gameObject));
            Assert.Empty(InWorld(Mushroom).Except(scene));

            rabbit.SetSleep(true);
            // Once it sleeps, Drop must return true with exactly one new mushroom and still no
            // lantern.
            Assert.True(LootManager.Instance.Drop(rabbit.transform.position, loot, rabbit.gameObject));
            var dropped = Assert.Single(InWorld(Mushroom).Except(scene)).GetComponent<Throwable>();
            Assert.Empty(InWorld(Lantern));
            // The dropped mushroom is a Throwable in flight. Up to 1200 frames run until it lands,
            // and its height must end between 0 and GroundYDist.
            for (int i = 0; i < 1200 && dropped.IsInAir; i++)
                UnityHost.RunFrame();
            Assert.False(dropped.IsInAir);
            Assert.InRange(dropped.transform.position.y, 0f, dropped.GroundYDist);

            // A dropped item is laid as far as the drop's speed carries it.
            foreach (float speed in new[] { 10f, 30f })
            {
                // Reseeding Random to 1 before each drop gives both drops the same random draws,
                // so only the speed differs. At speeds 10 and 30, the farther lantern must lie
                // three times as far as the nearer, to three decimals.
                Random.InitState(1);
                LootManager.Instance.Drop(rabbit.transform.position, Engine.Items[Lantern].gameObject, speed: speed);
            }
            var away = InWorld(Lantern).Select(l => Vector3.Distance(l.transform.position, rabbit.transform.position)).OrderBy(d => d).ToList();
            Assert.Equal(3f * away[0], away[1], 3);

            // The expected 4 is the mushroom dropped while asleep plus the three new ones from
            // this call.
            LootManager.Instance.Drop(rabbit.transform.position, Engine.Items[Mushroom].gameObject, 3);
            Assert.Equal(4, InWorld(Mushroom).Except(scene).Count());
        }

        [Fact]
        public void DropLootOnInteract_DropsOncePerDay()
        {
            var bush = new GameObject("bush");
            // The bush stays inactive until all its components are set up, the same order that
            // Creature uses.
            bush.SetActive(false);
            bush.AddComponent<Entity>().DisplayName = "Bush";
            bush.AddComponent<Loot>().LootTable = Table(new LootTableEntry { Item = Engine.Items[Mushroom].gameObject, NumToSpawn = 1, Chance = 1f, Conditions = new List<DropCondition>() });
            bush.AddComponent<LootDropConditions>().OneDropPerDay = true;
            bush.AddComponent<DropLootOnInteract>();
            bush.SetActive(true);
            UnityHost.RunFrames(2);
            var scene = InWorld(Mushroom);

            // With OneDropPerDay set, the first interaction drops one mushroom. CanInteract is
            // false afterwards, and a second Interact call adds nothing.
            Assert.True(InteractionManager.Instance.Interact(Wytch.gameObject, bush));
            Assert.Single(InWorld(Mushroom).Except(scene));
            Assert.False(InteractionManager.Instance.CanInteract(Wytch.gameObject, bush));
            InteractionManager.Instance.Interact(Wytch.gameObject, bush);
            Assert.Single(InWorld(Mushroom).Except(scene));

            // Held to one drop a day by count instead, the bush drops again on a new day.
            var conditions = bush.GetComponent<LootDropConditions>();
            (conditions.OneDropPerDay, conditions.RestrictDropAmount) = (false, true);
            // Switching to RestrictDropAmount still blocks the bush on the same day. Advancing
            // TimeManager's Day allows one more interaction, for two mushrooms in total.
            Assert.False(InteractionManager.Instance.CanInteract(Wytch.gameObject, bush));
            TimeManager.Instance.Day++;
            Assert.True(InteractionManager.Instance.CanInteract(Wytch.gameObject, bush));
            InteractionManager.Instance.Interact(Wytch.gameObject, bush);
            Assert.Equal(2, InWorld(Mushroom).Except(scene).Count());
        }

        [Fact]
        public void TakeDamage_LowersHealthProtectionBlocksDeathDropsItemsAndReturnsHome()
        {
            // health is read live, so Current reflects later hits. A hit of 2 leaves max - 2, and
            // a hit of 1 straight after must be ignored.
            var health = Wytch.Health;
            Wytch.TakeDamage(2);
            Assert.Equal(health.max - 2, health.Current);
            Wytch.TakeDamage(1);
            Assert.Equal(health.max - 2, health.Current);

            // After 90 frames, a fresh ProtectionEffect must absorb the next hit. Health stays at
            // max - 2 and the effect is removed within a frame.
            UnityHost.RunFrames(90);
            Wytch.gameObject.AddComponent<ProtectionEffect>();
            Wytch.TakeDamage(1);
            UnityHost.RunFrame();
            Assert.Equal(health.max - 2, health.Current);
            Assert.Null(Wytch.GetComponent<ProtectionEffect>());

            // Ten mushrooms are added and their total is taken. A hit of max must then kill her
            // with health at 0 and leave fewer items in the hidden inventory. After 900 frames she
            // must be alive again at full health.
            InventoryManager.Instance.AddItem(Wytch.HiddenPlayerInventory, Mushroom, 10);
            int items = Wytch.HiddenPlayerInventory.Slots.Sum(s => s.Quantity);
            UnityHost.RunFrames(90);
            Wytch.TakeDamage(health.max);
            Assert.True(Wytch.IsDead);
            Assert.Equal(0, health.Current);
            Assert.True(Wytch.HiddenPlayerInventory.Slots.Sum(s => s.Quantity) < items);

            UnityHost.RunFrames(900);
            Assert.False(Wytch.IsDead);
            Assert.Equal(health.max, health.Current);
        }

        [Fact]
        public void WaterSpout_GivesWaterOnceADayStopsDrippingAndKeepsItsDayInTheSave()
        {
            // The spout is built like a scene object. AlternatePickup makes it give item_water
            // without being destroyed, and the SaveDataTag ties it to WaterSpoutData under the UID
            // WaterSpout.
            var water = NewItem("item_water");
            var go = new GameObject("WaterSpout");
            go.SetActive(false);
            go.transform.position = Wytch.transform.position + Vector3.right;
            go.AddComponent<Entity>().DisplayName = "Water Spout";
            go.AddComponent<InventoryItem>();
            var pickup = go.AddComponent<AlternatePickup>();
            (pickup.ItemToPickup, pickup.DestroyOnPickup) = (water.gameObject, false);
            var spout = go.AddComponent<WaterSpout>();
            spout.DripParticleSystem = go.AddComponent<ParticleSystem>();
            var tag = go.AddComponent<SaveDataTag>();
            (tag.UID, tag.SaveDataType) = ("WaterSpout", SaveDataType.WaterSpoutData);
            go.SetActive(true);
            UnityHost.RunFrames(2);

            // After one use, UsableOnDay must be the next day, interaction is blocked and the drip
            // emission is zero. console_Save must write that same day into the save data.
            Assert.True(InteractionManager.Instance.Interact(Wytch.gameObject, go, false));
            UnityHost.RunFrames(60);
            Assert.Equal(1, Count(Wytch.Inventory, "item_water"));
            Assert.Equal(TimeManager.Instance.Day + 1, spout.UsableOnDay);
            Assert.False(InteractionManager.Instance.CanInteract(Wytch.gameObject, go));
            Assert.Equal(0f, spout.DripParticleSystem.emission.rateOverTime.constantMax);
            MBConsole.ExecuteLine("console_Save");
            Assert.Equal(spout.UsableOnDay, SaveManager.Instance.GetData<WaterSpoutData>("WaterSpout").UsableOnDay);

            // On the next day, one frame must bring the drip rate back to 10.
            TimeManager.Instance.Day++;
            UnityHost.RunFrame();
            Assert.Equal(10f, spout.DripParticleSystem.emission.rateOverTime.constantMax);
        }

        [Fact]
        public void Generator_SpawnsOnCallAndRefillsOnlyPickedUpItems()
        {
            // The area spawns three twigs inside a 6 by 6 box, but only when its activator calls
            // it.
            var areaGo = new GameObject("twig_area");
            areaGo.SetActive(false);
            areaGo.AddComponent<BoxCollider>().size = new Vector3(6f, 1f, 6f);
            var area = areaGo.AddComponent<ItemGeneratorArea>();
            area.ItemToSpawn = Engine.Items[Twig].gameObject;
            area.NumberOfItems = 3;
            area.RegenStyle = RegenerationStyle.ON_CALL;
            var activator = new GameObject("activator").AddComponent<GeneratorActivator>();
            activator.generatorsToCall = new List<ItemGeneratorArea> { area };
            areaGo.SetActive(true);
            UnityHost.RunFrames(2);
            var scene = InWorld(Twig);

            // The first call spawns three twigs. After one is picked up, a second call must bring
            // the total back to the scene count plus three rather than add three more, so only the
            // picked-up twig is replaced.
            activator.ActivateGenerator();
            var spawned = InWorld(Twig).Except(scene).ToList();
            Assert.Equal(3, spawned.Count);

            InteractionManager.Instance.Interact(Wytch.gameObject, spawned[0].gameObject, false);
            UnityHost.RunFrames(2);
            activator.ActivateGenerator();
            Assert.Equal(scene.Count + 3, InWorld(Twig).Count);
        }
    }
}
