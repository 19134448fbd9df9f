/*
 * Base class for interactable objects: subclasses implement Use, and the base supplies a localized
 * action prompt that defaults to "Use", plus a tag-based availability check. A non-empty Tag makes
 * use restricted, and it is satisfied when the player stands in an area with that tag or when the
 * scene name contains it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public abstract class Useable : MonoBehaviour
    {
        public string Tag;
        [SerializeField]
        protected string useDisplayText;
        protected bool restrictedUse;
        protected GameObject enablingObject;
        public bool RestrictedUse { get => !string.IsNullOrEmpty( Tag ) || restrictedUse; set => restrictedUse = value; }

        public abstract void Use();
        public virtual string GetActionPromptTextLocalized()
        {
            if ( string.IsNullOrEmpty( useDisplayText ) )
                return WytchLocalize.TranslateAndAddToTerms( "Use", "Useable" );
            return WytchLocalize.TranslateAndAddToTerms( useDisplayText, "Useable" );
        }

        static List<InArea> checkAreas = new List<InArea>();
        /// <summary>
        /// First checks the player's InArea components and records the root object of a matching
        /// area as enablingObject. Failing that, a substring match on the scene name passes with
        /// enablingObject cleared. checkAreas is a single static list that every call reuses.
        /// </summary>
        public virtual bool CheckCondition()
        {
            if ( string.IsNullOrEmpty( Tag ) )
                return true;
            Player.Instance.GetComponents<InArea>( checkAreas );

            foreach ( var area in checkAreas )
            {
                if ( area.Area.Tags.Contains( Tag ) )
                {
                    enablingObject = area.Area.transform.root.gameObject;
                    return true;
                }
            }
            checkAreas.Clear();

            // Check Scene Tags
            if ( Engine.Instance.CurrentSceneName.Contains( Tag ) )
            {
                enablingObject = null;
                return true;
            }

            return false;
        }
    }
}
