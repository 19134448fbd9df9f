/*
 * Per-instance configuration read by ParticleEffectManager, plus runtime state the manager fills
 * in: Owner, AnimationController, BoneToFollow and PlayCondition.
 */
using System;
using MBEvents;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;

namespace Wytchwood
{
    public class ParticleEffectSettings : MonoBehaviour
    {
        public ParticleSystem ParticleSystem;
        
        /// <summary>
        /// Set by the manager at creation and used as the pool key; without it the object is
        /// destroyed instead of pooled.
        /// </summary>
        public GameObject prefab;

        public bool DestroyOnComplete;
        public bool DestroyWithOwner;
        public bool HideWithOwner;

        public bool FollowStateEffects;
        public bool FollowBonePosition;
        public bool FollowBoneRotation;
        public bool FollowGameObject;

        public GameObject Owner;
        public SpineAnimationController AnimationController { get; set; }
        public Bone BoneToFollow { get; set; }

        public Func<bool> PlayCondition { get; set; }

        public bool CreateOnlyOnScreen = true;
    }
}
