 /*
  * Central point for interactions between game objects and for interaction blocking, reached
  * through a static Instance set by the first Awake. Interact and CanInteract refuse unless UI
  * focus is on the game and the target's Entity does not set BlockInteraction. Interact then
  * records the target, raises Event_Interaction and calls Interact on every Interactable of the
  * target whose CanInteract passes. AreaAlertThreats marks entities near a point with Alerted, and
  * the block methods add, remove and query a BlockInteraction component that remembers which
  * object placed it.
  */
 using DG.Tweening;
using MBEvents;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Wytchwood;
using Random = UnityEngine.Random;

namespace Wytchwood
{
    public class InteractionManager : MonoBehaviour
    {
        public static InteractionManager Instance { get; private set; }

        public static MBEvent<GameObject, GameObject> Event_Interaction { get; } = new MBEvent<GameObject, GameObject>();

        public GameObject lastInteracted;

        /// <summary>
        /// Shared buffer that each Interact call clears and refills instead of allocating a new
        /// list.
        /// </summary>
        private static List<Interactable> interactables { get; } = new List<Interactable>();

        /// <summary>
        /// OverlapSphereNonAlloc fills at most these 200 slots, and further hits are not seen.
        /// </summary>
        private Collider[] areaSearchResults = new Collider[200];

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public bool CanInteract(GameObject a, GameObject b, params object[] properties)
        {
            if (UIManager.Instance.Focus != Focus.GAME)
            {
                return false;
            }

            // The target must have an Entity; the first Interactable that accepts makes the answer
            // true.
            if (b.GetComponent<Entity>().BlockInteraction)
            {
                return false;
            }

            foreach (Interactable interactable in b.GetComponents<Interactable>())
            {
                if (interactable.CanInteract(a))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if any Interactable returned true, and each eligible one runs even after an
        /// earlier success.
        /// </summary>
        public bool Interact(GameObject a, GameObject b, params object[] properties)
        {
            if (UIManager.Instance.Focus != Focus.GAME)
            {
                return false;
            }

            if (a == null || b == null)
            {
                return false;
            }

            b.TryGetComponent(out Entity bEntity);
            bool success = false;

            if (bEntity.BlockInteraction)
            {
                return false;
            }

            // Set and announced once the checks pass, even if no Interactable then accepts.
            lastInteracted = b;
            Event_Interaction.Run(a, b);

            interactables.Clear();
            b.GetComponents(interactables);
            foreach (Interactable interactable in interactables)
            {
                if (interactable.CanInteract(a))
                {
                    if (interactable.Interact(a, properties))
                    {
                        success = true;
                    }
                }
            }
            return success;
        }

        public void AreaAlertThreats(Vector3 pos, float range, List<KeyWord> threatKeywords, Entity entity)
        {
            // Only colliders on the layers derived from the threat keywords are found.
            int count = Physics.OverlapSphereNonAlloc(pos, range, areaSearchResults, (int)threatKeywords.ToLayerMask());

            for (int i = 0; i < count; i++)
            {
                Entity e = areaSearchResults[i].GetComponent<Entity>();
                if (e != null &&
                    e != entity)
                {
                    if (KeywordFunctions.ContainsAnyKeywords(threatKeywords, e.Keywords))
                    {
                        // An existing Alerted keeps its threats and only has its timer refreshed
                        // to 8; a new one takes the alerter's keywords as its threats.
                        Alerted alerted = e.GetComponent<Alerted>();
                        if (alerted == null)
                        {
                            alerted = CharacterFlagE.AddComponentWithEvent<Alerted>(e.gameObject);
                            alerted.SetThreats(entity.Keywords);
                        }
                        alerted.TimeLeft = 8;
                    }
                }
            }
        }

        /// <summary>
        /// Fails if any object already blocks the target, the same blocker included.
        /// </summary>
        public bool BlockInteraction(GameObject interactBy, GameObject interactOn)
        {
            if(interactOn.GetComponent<BlockInteraction>() != null)
            {
                return false;
            }

            BlockInteraction blocked = interactOn.gameObject.AddComponent<BlockInteraction>();
            blocked.InteractBlockedBy = interactBy;

            return true;
        }

        /// <summary>
        /// Removes the block whoever placed it; interactBy only names the caller in the warning.
        /// Destroy is deferred to the end of the frame, so a check later in the same frame still
        /// sees the block.
        /// </summary>
        public bool UnblockInteraction(GameObject interactBy, GameObject interactOn)
        {
            BlockInteraction block = interactOn.GetComponent<BlockInteraction>();

            if(block == null)
            {
                Debug.LogWarning(interactBy.gameObject.name + ": is not blocking interaction on " + interactOn.gameObject.name);
                return false;
            }

            Destroy(block);
            return true;
        }

        /// <summary>
        /// The object that placed the block is not blocked unless includingSelf is set; any other
        /// object, or a null interactBy, is blocked.
        /// </summary>
        public bool IsInteractionBlocked(GameObject interactBy, GameObject interactOn, bool includingSelf = false)
        {
            bool blocked = false;

            BlockInteraction block = interactOn.GetComponent<BlockInteraction>();

            if(block != null)
            {
                if(includingSelf)
                {
                    blocked = true;
                }
                else if(interactBy == null)
                {
                    blocked = true;
                }
                else if (block.InteractBlockedBy != interactBy)
                {
                    blocked = true;
                }
            }

            return blocked;
        }
    }
}
