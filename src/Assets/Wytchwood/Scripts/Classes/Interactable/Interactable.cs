 /*
  * Base for components that respond when another object interacts with their object.
  * InteractionManager calls Interact on each one whose CanInteract passes, and the default check
  * refuses only when DisableInteraction is set.
  */
 using DG.Tweening;
using MBEvents;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Wytchwood;
using Random = UnityEngine.Random;

namespace Wytchwood
{
    public abstract class Interactable : MonoBehaviour
    {
        public abstract bool Interact(GameObject otherGameObject, params object[] properties);

        public bool DisableInteraction;

        public float CustomInteractDistance;

        public int InteractPriority;

        public virtual bool CanInteract(GameObject otherGameObject)
        {
            return !DisableInteraction;
        }
    }
}
