/*
 * Interactable that creates each configured particle effect on this object, on the named bone,
 * when it is interacted with.
 */
using System.Collections.Generic;
using UnityEngine;
using Wytchwood;

namespace Wytchwood
{
	public class PlayPFXOnInteractWithThisEntity : Interactable
    {
        public List<ParticleEffectSettings> PFX;
        public string bone;

        /// <summary>
        /// Objects that are inactive in the hierarchy refuse interaction; otherwise the base class
        /// decides.
        /// </summary>
        public override bool CanInteract(GameObject otherGameObject)
        {
			if (!gameObject.activeInHierarchy)
            {
				return false;
            }

			if (base.CanInteract(otherGameObject))
            {
				return true;
            }

			return false;
        }

        public override bool Interact(GameObject otherGameObject, params object[] properties)
        {
			// Reports success only if PFX has at least one entry, so an empty list counts as no
			// action.
			var performedAction = false;
			foreach (var effect in PFX)
            {
				performedAction = true;
				ParticleEffectManager.Instance.CreateEffect(gameObject, effect.name, bone);
			}
			return performedAction;
        }
    }
}
