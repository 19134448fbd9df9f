/*
 * Fires the owning behavior when its owner entity and a chosen object interact with each other, in
 * either direction. OnEnable resolves the object from saved identifiers: either a prefab looked up
 * by Guid through the engine, or a scene object found by matching the string stored on its
 * SerializeDataTag. Initialize then subscribes OnInteract to the global interaction event only if
 * an object was resolved, and Cleanup unsubscribes under the same check. In prefab mode OnInteract
 * matches the other party by the PrefabPath on its SerializeDataTag; otherwise it matches by
 * object identity.
 */
using BehaviorFramework;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Wytchwood
{
    [Serializable]
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public class InteractTrigger : BehaviorTrigger
    {
        /// <summary>
        /// Excluded from JSON; it is rebuilt in OnEnable from the Guid or serialize string below,
        /// which are the saved values.
        /// </summary>
        [JsonIgnore]
        public GameObject InteractObject;
        /// <summary>
        /// Chooses how the object is resolved and matched: true uses the prefab Guid and a
        /// PrefabPath comparison, false uses the scene tag string and object identity.
        /// </summary>
        public bool interactObjectIsPrefab;
        public string InteractObjectSerializeString;
        public string InteractObjectGuid;

        public override void Initialize(Behavior behavior)
        {
            base.Initialize(behavior);

            // Subscribing only when an object exists keeps the non-prefab branch of OnInteract
            // from reading InteractObject.gameObject on null.
            if (InteractObject != null)
            {
                InteractionManager.Event_Interaction.AddListener(OnInteract);
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();

            // Mirrors the check in Initialize so that removal matches the earlier subscription.
            if (InteractObject != null)
            {
                InteractionManager.Event_Interaction.RemoveListener(OnInteract);
            }
        }

        public override void OnEnable(Behavior behavior)
        {
            base.OnEnable(behavior);

            // Resolution runs when either identifier is set; if the lookup fails, InteractObject
            // becomes null and any earlier assignment is replaced.
            if (!string.IsNullOrEmpty(InteractObjectGuid) || !string.IsNullOrEmpty(InteractObjectSerializeString))
            {
                InteractObject = GetInteractObject();
            }
        }

        private GameObject GetInteractObject()
        {
            GameObject go = null;
            if (interactObjectIsPrefab)
            {
                if (!string.IsNullOrEmpty(InteractObjectGuid))
                {
                    // new Guid throws a FormatException if the stored string is not a valid Guid.
                    go = Engine.Instance.FindPrefabByGuid(new Guid(InteractObjectGuid));
                    if (go == null)
                    {
                        Debug.LogError("Could not find Interact GameObject by Guid");
                    }
                }
            }
            else
            {
                // Find the Serialize Tag with the Unique ID
                SerializeDataTag[] tags = UnityEngine.Object.FindObjectsOfType<SerializeDataTag>();
                // Linear scan of every active SerializeDataTag; the first match wins, so duplicate
                // tag strings resolve to whichever one the search returns first.
                foreach (SerializeDataTag tag in tags)
                {
                    if (tag.GUID == InteractObjectSerializeString)
                    {
                        go = tag.gameObject;
                        break;
                    }
                }               
            }          
            return go;
        }       

        private void OnInteract(GameObject source, GameObject target)
        {
            if (interactObjectIsPrefab)
            {
                SerializeDataTag sourceTag = source.GetComponent<SerializeDataTag>();
                SerializeDataTag targetTag = target.GetComponent<SerializeDataTag>();

                // Direction does not matter: the owner acting on a tagged object, or a tagged
                // object acting on the owner, both fire.
                if ((source == behavior.Owner && targetTag.PrefabPath == InteractObjectSerializeString) || (sourceTag.PrefabPath == InteractObjectSerializeString && target == behavior.Owner))
                {
                    OnEvent_Trigger();
                }
            }
            else
            {
                // Identity comparison against the resolved scene object, checked in both
                // directions.
                if (source == behavior.Owner && target == InteractObject.gameObject || (source == InteractObject.gameObject && target == behavior.Owner))
                {                    
                    OnEvent_Trigger();
                }
            }          
        }
        protected override string GetHelpBoxText()
        {
            return "The behavior will be triggered when the entity interacts with the Object.";
        }
    }  
}
