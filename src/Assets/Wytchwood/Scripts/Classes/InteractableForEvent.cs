 /*
  * Interactable that runs the events of a linked DoEventOnInteractWithEntities; it is offered only
  * while that component can run any event, and it always reports success.
  */
 using DG.Tweening;
using MBEvents;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using Wytchwood;
using Random = UnityEngine.Random;

namespace Wytchwood
{
    public class InteractableForEvent : Interactable
    {
        public DoEventOnInteractWithEntities DoEventOnInteractWithEntities;

        private void Awake()
        {
            // Priority is forced to 5 in Awake, replacing any inspector value.
            InteractPriority = 5;
        }

        public override bool CanInteract(GameObject otherGameObject)
        {
            return base.CanInteract(otherGameObject) && DoEventOnInteractWithEntities.CanDoAnyEvents();
        }

        public override bool Interact(GameObject otherGameObject, params object[] properties)
        {
            DoEventOnInteractWithEntities.DoEvents();

            return true;
        }
    }
}
