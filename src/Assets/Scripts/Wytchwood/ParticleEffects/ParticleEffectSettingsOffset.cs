/*
 * Lets a parent object stand in for the ParticleEffectSettings on its first child.
 */
using Spine;
using UnityEngine;

namespace Wytchwood
{
    public class ParticleEffectSettingsOffset : ParticleEffectSettings
    {
        /// <summary>
        /// Copies the first child's settings onto this component, disables the child's component so
        /// only this one stays active, and returns this. Returns null if the first child has no
        /// ParticleEffectSettings.
        /// </summary>
        public ParticleEffectSettings Initialize()
        {
            var child = transform.GetChild( 0).GetComponent<ParticleEffectSettings>();
            if ( !child )
            {
                return null;
            }

            ParticleSystem = child.ParticleSystem;
            DestroyOnComplete = child.DestroyOnComplete;
            DestroyWithOwner = child.DestroyWithOwner;
            HideWithOwner = child.HideWithOwner;
            
            FollowStateEffects = child.FollowStateEffects;
            FollowBonePosition = child.FollowBonePosition;
            FollowBoneRotation = child.FollowBoneRotation;
            FollowGameObject = child.FollowGameObject;

            Owner = child.Owner;
            AnimationController = child.AnimationController;
            BoneToFollow = child.BoneToFollow;

            PlayCondition = child.PlayCondition;
            
            child.enabled = false;
            return this;
        }
    }
}
