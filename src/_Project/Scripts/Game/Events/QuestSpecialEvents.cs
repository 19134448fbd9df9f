/*
 * Holds one-shot actions that quest and dialogue events call by name through UnityEvents, such as
 * WytchEvent.CallMethod. The actions move or toggle scene objects, add and remove the player's
 * items, change scenes, show barks, run the end-game sequence and apply combat effects. Most of
 * them find their targets by name with GameObject.Find on every call, so those targets must exist
 * and be active when the event fires. The OnlyIf_ methods are condition checks:
 * WytchEvent.CanDoEvent sets the shared static WytchEvent.OnlyIfMethod_CanDo to true, invokes
 * them, and any one that clears it vetoes the event.
 */
using UnityEngine;
using MBEvents;
using UnityEngine.SceneManagement;

namespace Wytchwood
{
    /// <summary>
    /// Keeps no state of its own; its own transform is used only as the drop position when an item
    /// cannot be stored.
    /// </summary>
    public class QuestSpecialEvents : MonoBehaviour
    {
        #region Objectives

        /// <summary>
        /// Exposes the objective's counter increment as a method with one argument, which is the
        /// shape a persistent UnityEvent call can bind to.
        /// </summary>
        public void AddToObjectiveCounter(WytchQuestObjective Objective)
        {
            Objective.AddToCounter();
        }

        #endregion

        #region Object Management
        /// <summary>
        /// Returns the first object named targetName, active or not, or null when no loaded scene
        /// holds one.
        /// </summary>
        private static GameObject FindIncludingInactive(string targetName)
        {
            var found = GameObject.Find(targetName);
            // The fast path finds only active objects, so the slower search below runs only when
            // the name is missing or its object is inactive.
            if (found) return found;
            // Walks every loaded scene's hierarchy, passing true so inactive children are
            // included. The first exact name match in scene and hierarchy order wins. Because this
            // compares plain names, a "/" path works only through the fast path.
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                // Scenes that are still loading or are unloaded are skipped, because their root
                // objects cannot be listed.
                if (!scene.isLoaded) continue;
                foreach (var root in scene.GetRootGameObjects())
                    foreach (var t in root.GetComponentsInChildren<Transform>(true))
                        if (t.name == targetName) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Silently does nothing when no object of that name exists, so a typo in the event data
        /// shows no error.
        /// </summary>
        public void ActivateObjectInScene(string targetName)
        {
            var target = FindIncludingInactive(targetName);
            if(!target) {
                return;
            }

            target.SetActive(true);
        }

        public void DectivateObjectInScene(string targetName)
        {
            // GameObject.Find sees only active objects, which is enough here because an inactive
            // object needs no deactivating.
            var target = GameObject.Find(targetName);
            if(!target) {
                return;
            }

            target.SetActive(false);
        }

        #endregion

        #region Inventory

        /// <summary>
        /// Removes quantity from a single Inventory component on the player, namely the one that
        /// holds a slot with the item's name.
        /// </summary>
        public void RemoveItemFromInventory(InventoryItem item, int quantity)
        {
            var allInventories = Player.Instance.gameObject.GetComponents<Inventory>();
            Inventory targetInventory = null;
            // The loop does not break, so when several inventories hold the item, the last
            // matching component in GetComponents order is the one drained.
            foreach (var g in allInventories)
            {
                if (InventoryManager.Instance.GetFirstSlotByName(g, item.name) != null)
                {
                    targetInventory = g;
                }
            }
            // If none of the player's inventories holds the item, nothing is removed and nothing
            // is logged.
            if (targetInventory != null)
            {
                InventoryManager.Instance.RemoveQuantityFromSlotByName(targetInventory, item.name, quantity);
            }
        }

        /// <summary>
        /// Same search as RemoveItemFromInventory with a fixed quantity of 1.
        /// </summary>
        public void RemoveOneItemFromInventory(InventoryItem item)
        {
            var allInventories = Player.Instance.gameObject.GetComponents<Inventory>();
            Inventory targetInventory = null;
            foreach (var g in allInventories)
            {
                if (InventoryManager.Instance.GetFirstSlotByName(g, item.name) != null)
                {
                    targetInventory = g;
                }
            }
            if (targetInventory != null)
            {
                InventoryManager.Instance.RemoveQuantityFromSlotByName(targetInventory, item.name, 1);
            }
        }

        /// <summary>
        /// Picks where the item goes. Ingredients always go to the hidden inventory with no
        /// capacity check. Other items go to the main inventory if it has room, else to the tool
        /// inventory, else they are dropped at this component's position.
        /// </summary>
        public void AddItemToInventoryWithMessage(InventoryItem inventoryItem)
        {
            if (inventoryItem.IsIngredient)
            {
                InventoryManager.Instance.AddItem(PlayerCharacter.Instance.HiddenPlayerInventory, inventoryItem.name);
            }
            else if (!inventoryItem.IsIngredient && InventoryManager.Instance.CanAddItem(PlayerCharacter.Instance.Inventory, inventoryItem.name))
            {
                InventoryManager.Instance.AddItem(PlayerCharacter.Instance.Inventory, inventoryItem.name);
            }
            else if(!inventoryItem.IsIngredient && InventoryManager.Instance.CanAddItem(PlayerCharacter.Instance.PlayerToolInventory, inventoryItem.name, 1, 0))
            {
                InventoryManager.Instance.AddItem(PlayerCharacter.Instance.PlayerToolInventory, inventoryItem.name);
            }
            else //Inventory was full, Drop it
            {
                LootManager.Instance.Drop(gameObject.transform.position, inventoryItem.gameObject);
                UIGame.AddConsoleMessage("Inventory full. Dropped", " " + inventoryItem.Entity.GetDisplayNameLocalized());
            }

            UIGame.AddConsoleMessage("Added", " " + inventoryItem.Entity.GetDisplayNameLocalized());
        }

        /// <summary>
        /// Uses the same routing as AddItemToInventoryWithMessage but passes amount to the chosen
        /// inventory and shows no console messages.
        /// </summary>
        public void AddItemToInventory(InventoryItem inventoryItem, int amount = 1)
        {
            if (inventoryItem.IsIngredient)
            {
                InventoryManager.Instance.AddItem(PlayerCharacter.Instance.HiddenPlayerInventory, inventoryItem.name, amount); 
            }
            else if (!inventoryItem.IsIngredient && InventoryManager.Instance.CanAddItem(PlayerCharacter.Instance.Inventory, inventoryItem.name))
            {
                InventoryManager.Instance.AddItem(PlayerCharacter.Instance.Inventory, inventoryItem.name, amount);
            }
            else if (!inventoryItem.IsIngredient && InventoryManager.Instance.CanAddItem(PlayerCharacter.Instance.PlayerToolInventory, inventoryItem.name, 1, 0))
            {
                InventoryManager.Instance.AddItem(PlayerCharacter.Instance.PlayerToolInventory, inventoryItem.name, amount);
            }
            else //Inventory was full, Drop it
            {
                LootManager.Instance.Drop(gameObject.transform.position, inventoryItem.gameObject);
            }
        }

        /// <summary>
        /// The item must carry a Recipe component. The Item is passed as the log context so the
        /// error can be traced back to that object.
        /// </summary>
        public void LearnRecipe(InventoryItem Item)
        {
            Recipe recipe = Item.GetComponent<Recipe>();
            if (recipe != null)
            {
                Player.Instance.Event_AddRecipe.Run(recipe);
            }
            else
            {
                Debug.LogError("Couldnt get recipe for item: " + Item, Item);
            }
        }

        #endregion

        #region Teleportation

        public void TeleportPlayerToPosition(string TransformName)
        {
            var loc = GameObject.Find(TransformName);
            if (loc == null)
            {
                Debug.LogError("Cant find object to teleport to: " + TransformName);
                return;
            }
            // Height is flattened to 0, so a marker at (3, 2, 5) sends the player to (3, 0, 5).
            Vector3 dest = new Vector3(loc.transform.position.x, 0, loc.transform.position.z);
            // Warp places the agent at once instead of pathing there.
            Player.Instance.Character.NavMeshAgent.Warp(dest);
         }

        public void ReturnHome()
        {
            // Sends the player to the witch house scene at its respawn entrance, both taken from
            // PlayerSettings.
            Engine.Instance.Event_ChangeScenes.Run(Engine.Instance.PlayerSettings.WitchHouseScene, Engine.Instance.PlayerSettings.WitchHouseRespawnEntrance);
        }

        public void Sleep()
        {
            // Resets the player animation to idle before the scene changes.
            Player.Instance.Character.AnimationController.SetRoot("idle");
            // Both sleep flags are set before the scene change is requested, so they are already
            // in place when it runs.
            Engine.TransitionIsDayEnd = true;
            Engine.Instance.SleepTransitionEnabled = true;
            Engine.Instance.Event_ChangeScenes.Run(Engine.Instance.PlayerSettings.WitchHouseScene, Engine.Instance.PlayerSettings.WitchHouseRespawnEntrance);
        }

        public void TeleportToScene(string sceneName)
        {
            // Always enters through the fixed entrance name "TeleportToSceneTarget".
            Engine.Instance.Event_ChangeScenes.Run(sceneName, "TeleportToSceneTarget");
        }

        #endregion

        #region End Game

        /// <summary>
        /// In demo builds the end sequence replaces sleeping; otherwise the player sleeps and the
        /// day ends.
        /// </summary>
        public void EndDemoOrSleep()
        {
            if (WytchBuildSettings.Instance.DemoMode)
            {
                EndGame();
                return;
            }

            Sleep();
        }

        public void EndGame()
        {
            Player.Instance.Character.AnimationController.SetRoot("idle");
            // Attaches EndGameCamera to the main camera object only the first time. It expects
            // EndGameCamera.Instance to be set once AddComponent returns.
            if (EndGameCamera.Instance == null)
            {
                WytchCamera.Instance.CameraComponent.gameObject.AddComponent<EndGameCamera>();
            }
            EndGameCamera.Instance.StartEndSequence();
            // Music is stopped and input disabled after the end sequence starts, leaving the
            // player without control.
            WytchAudio.Instance.StopMusic();
            Engine.Instance.DisableInput();
        }

        #endregion

        #region Events

        /// <summary>
        /// Vetoes the calling WytchEvent when the item's count is zero in the quest, standard and
        /// hidden inventories. It can only clear the flag and never sets it, so several OnlyIf
        /// listeners combine as a logical AND.
        /// </summary>
        public void OnlyIf_HasInventoryItem(InventoryItem Item)
        {
            // Check Quest Items
            if (InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.QuestItemInventory, Item.name) == 0 &&
                // Check Standard Inventory
                InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.Inventory, Item.name) == 0 &&
                // Check Hidden Inventory
                InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.HiddenPlayerInventory, Item.name) == 0)
            {
                WytchEvent.OnlyIfMethod_CanDo = false;
            }
        }

        /// <summary>
        /// The reverse check: a count above zero in any one of the three inventories vetoes the
        /// event.
        /// </summary>
        public void OnlyIf_DoesntHaveInventoryItem(InventoryItem Item)
        {
            // Check Quest Items
            if (InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.QuestItemInventory, Item.name) != 0 ||
                // Check Standard Inventory
                InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.Inventory, Item.name) != 0 ||
                // Check Hidden Inventory
                InventoryManager.Instance.GetItemCountByName(PlayerCharacter.Instance.HiddenPlayerInventory, Item.name) != 0)
            {
                WytchEvent.OnlyIfMethod_CanDo = false;
            }
        }

        #endregion

        #region Barks

        /// <summary>
        /// Shows the bark over whatever the InteractionManager last recorded. If nothing was
        /// recorded, it only logs and shows nothing.
        /// </summary>
        public void BarkLastInteracted(BarkEntry bark)
        {
            if(InteractionManager.Instance.lastInteracted != null)
            {
                UIGame.Instance.Event_AddBark.Run(bark, InteractionManager.Instance.lastInteracted);
            }
            else
            {
                Debug.Log("No last Interacted to Bark on: " + bark);
            }
        }

        public void BarkWytch(BarkEntry bark)
        {
            // Always shows the bark over the player's own object.
            UIGame.Instance.Event_AddBark.Run(bark, Player.Instance.gameObject);
        }

        #endregion

        #region Combat
       public void ApplySpellEffectToWitch(SpellEffectProperties spellEffectProperty)
       {
            if(spellEffectProperty != null)
            {
                // The effect's enum name must match a component class in the Wytchwood namespace;
                // for example, a member named X resolves to Wytchwood.X.
                System.Type type = System.Type.GetType("Wytchwood." + spellEffectProperty.spellProperties.effectToApply.ToString());

                // None has no matching component, so it is skipped before AddComponent.
                if (spellEffectProperty.spellProperties.effectToApply != SpellEffects.None)
                {
                    Player.Instance.gameObject.AddComponent(type);
                }
            }
       }
       
       public void TeleportWolfToLocation(string destination)
       {
            var loc = GameObject.Find(destination);
            if (loc == null)
            {
                Debug.LogError("Can't find teleport destination");
                return;
            }

            // As with the player teleport, the destination keeps its x and z and takes a height of
            // 0.
            Vector3 dest = new Vector3(loc.transform.position.x, 0, loc.transform.position.z);

            // The wolf is found by its fixed name and must be active; it is warped on its
            // NavMeshAgent.
            var wolf = GameObject.Find("TheWolf_Aggro");
            if(wolf == null)
            {
                Debug.LogError("Can't find 'TheWolf_Aggro'");
                return;
            }

            wolf.GetComponent<Character>().NavMeshAgent.Warp(dest);

       }

       public void DestroyPuppetCharacterInScene()
       {
            // The puppet is found by its fixed object name and must be active. It is told to die
            // instead of being destroyed outright.
            var puppet = GameObject.Find("item_tool_puppet");
            if (puppet)
            {
                puppet.GetComponent<Character>().SetToDie();
            }
       }

       public void DestroyPlacedObjectInScene(string objectName)
       {
            // This local gameObject is the found object and hides the component's own gameObject
            // property inside this method.
            var gameObject = GameObject.Find(objectName);
            if (gameObject)
            {
                Debug.Log("Destroying " + gameObject.name + " via QuestSpecialEvents");
                // Unity's Destroy removes the object at the end of the current frame, not
                // immediately.
                Destroy(gameObject);
            }
            else
            {
                Debug.Log(objectName + " doesnot exist in the scene. QuestSpecialEvents cannot destroy it.");
            }
        }

        public void TeleportRatTargetToLocation(string destination)
        {
            var loc = GameObject.Find(destination);
            if (loc == null)
            {
                Debug.LogError("Can't find teleport destination");
                return;
            }

            // Flattened to a height of 0 like the other teleports.
            Vector3 dest = new Vector3(loc.transform.position.x, 0, loc.transform.position.z);

            var ratTarget = GameObject.Find("Area_RatTarget");
            if (ratTarget == null)
            {
                Debug.LogError("Can't find 'Area_RatTarget'");
                return;
            }

            // The rat target is moved by setting its transform directly, with no NavMeshAgent
            // involved.
            ratTarget.transform.position = dest;
           
        }

        public void ToggleWitchVisibility(bool visible)
        {
            // Returns early when no Player exists, so events can call it in scenes without a
            // player.
            if (Player.Instance == null)
            {
                return;
            }

            if(visible == true)
            {
                Player.Instance.Event_SafeTogglePlayerVisibilityOff.Run();
            }else
            {
                Player.Instance.Event_SafeTogglePlayerVisibilityOn.Run();
            }
        }

        public void TurnInvisibleWithMovement(bool visible)
        {
            // Returns early when there is no Player.
            if (Player.Instance == null)
            {
                return;
            }

            if (visible == true)
            {
                Player.Instance.Event_SafeTogglePlayerVisibilityOffWithMovement.Run();
            }
            else
            {
                Player.Instance.Event_SafeTogglePlayerVisibilityOn.Run();
            }
        }

        public void ToggleWitchMovement(bool locked)
        {
            if (Player.Instance == null)
            {
                return;
            }

            if (locked == true)
            {
                Player.Instance.Event_SafeTogglePlayerVisibilityOff.Run();
            }
            else
            {
                Player.Instance.Event_SafeTogglePlayerVisibilityOn.Run();
            }
        }

        public void TeleportWolfCorpse()
        {
            // PlacedEntities must be active in the scene, because its transform is read without a
            // null check.
            Transform placedEntities = GameObject.Find("PlacedEntities").transform;
            // Transform.Find searches only direct children by name but also finds inactive ones,
            // unlike GameObject.Find.
            GameObject wolfTarget = placedEntities.Find("TheWolf_Aggro")?.gameObject;
            if (wolfTarget == null)
            {
                Debug.LogError("Can't find TheWolf_Aggro");
                return;
            }

            // The corpse takes the live wolf's x and z position with a height of 0.
            Vector3 dest = new Vector3(wolfTarget.transform.position.x, 0, wolfTarget.transform.position.z);

            var wolfCorpse = placedEntities.Find("TheWolf_Dead")?.gameObject;
            if(wolfCorpse == null)
            {
                Debug.LogError("Can't find 'TheWolf_Dead'");
                return;
            }

            wolfCorpse.GetComponent<Character>().NavMeshAgent.Warp(dest);

        }
        #endregion
        public void SilentPlayerTakeDamage(int amount)
        {
            // Lowers health directly by amount through Health.Lower; this method adds no message
            // or effect of its own.
            PlayerCharacter.Instance.Health.Lower(amount);
        }


        public void Screenshake(int shakeAmount = -1)
        {
            // The default of -1 and any negative value skip the shake. Values of 0 and above are
            // cast straight to CameraShakeSize.
            if(shakeAmount > -1)
            {
                Engine.Instance.Event_CameraShake.Run((CameraShakeSize)shakeAmount);
            }
        }

        public void OnlyIf_TargetCharacterSleeping(Character target)
        {
            // Vetoes the event when the target is awake. The target must be assigned, because it
            // is read without a null check.
            if (!target.IsSleeping)
            {
                WytchEvent.OnlyIfMethod_CanDo = false;
            }
        }
    }
}
