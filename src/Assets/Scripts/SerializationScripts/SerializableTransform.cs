/*
 * Holds a transform's local position, scale and Euler angles as opt-in JSON fields for
 * Newtonsoft.Json. Assigning Transform copies its current values, and Update reads them again from
 * the held transform.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Wytchwood
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class SerializableTransform
    {
        private Transform transform;
        public Transform Transform
        {
            get {
				return transform;
			}

            // The value must not be null, because its properties are read at once.
            set
            {
                transform = value;
                LocalPosition = transform.localPosition;
                LocalScale = transform.localScale;
                LocalEulerAngles = transform.localEulerAngles;
            }
        }

        /// <summary>
        /// The defaults give an identity transform when no Transform has been assigned.
        /// </summary>
        [JsonProperty]
        public Vector3 LocalPosition = Vector3.zero;

        [JsonProperty]
        public Vector3 LocalScale = new Vector3(1, 1, 1);

        [JsonProperty]
        public Vector3 LocalEulerAngles = Vector3.zero;
        
        public SerializableTransform() { }
        
        public SerializableTransform(Transform transform)
        {
            Transform = transform;
        }

        public void Update()
        {
            // Unity's == treats a destroyed Transform as null; assigning null drops that reference
            // and keeps the values last read.
            if(transform == null)
            {
                transform = null;
                return;
            }
            
            Transform = transform;
        }
    }
}
