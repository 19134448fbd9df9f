/*
 * Runs the lifetime of every spawned particle effect. CreateEffect and its variants look the
 * effect prefab up in Engine.ParticleEffects by name, take an instance from the pool for that
 * prefab or instantiate a new one, then position and start it and add it to allEffects. Each frame
 * Update walks allEffects and moves effects that follow a bone, state effect or owner. It also
 * mirrors the owner's active state, starts and stops effects that have a PlayCondition, and hands
 * finished effects to TryPoolParticle. Pools are keyed by the prefab recorded on each instance at
 * creation, and a pool is only created the first time an instance of its prefab is returned.
 */
using System.Collections.Generic;
using System.Linq;
using MBEvents;
using Spine;
using UnityEngine;

namespace Wytchwood
{
    public class ParticleEffectManager : MonoBehaviourSingleton<ParticleEffectManager>
    {
        /// <summary>
        /// Cap checked on every create call; at or above it the call logs and returns null. Also
        /// used as the initial capacity of allEffects.
        /// </summary>
        public int MaxParticleEffects = 400;
        private List<ParticleEffectSettings> allEffects;

        /// <summary>
        /// Last-in first-out store of inactive instances of one prefab, kept under its own parent
        /// object.
        /// </summary>
        private class ParticlePool
        {
            private GameObject target;
            private GameObject parent;
            private List<GameObject> instances = new List<GameObject>();

            public ParticlePool( GameObject parent, GameObject target )
            {
                this.parent = parent;
                this.parent.name = "Pool_" + target.name;
                this.target = target;
            }

            /// <summary>
            /// An instance taken from the store keeps the pool object as its parent; only
            /// CreateEffect reparents, and only for reoccurring effects.
            /// </summary>
            public GameObject GetInstance()
            {
                if ( instances.Count > 0 )
                {
                    var instance = instances[ instances.Count - 1 ];
                    instances.RemoveAt( instances.Count - 1 );
                    return instance;
                }

                return Instantiate( target );
            }

            internal void Return( GameObject particle )
            {
                particle.transform.parent = parent.transform;
                instances.Add( particle );
            }
        }

        /// <summary>
        /// Maps a prefab to its pool; GetPooledInstance instantiates directly for prefabs with no
        /// entry yet.
        /// </summary>
        Dictionary<GameObject, ParticlePool> pools = new Dictionary<GameObject, ParticlePool>();

        protected override void Awake()
        {
            base.Awake();
            allEffects = new List<ParticleEffectSettings>( MaxParticleEffects );
        }

        void Update()
        {
            // Entries are removed in place, so each removal decrements index to revisit the
            // element that shifted into that slot.
            for ( int index = 0; index < allEffects.Count; index++ )
            {
                var particleEffectSettings = allEffects[ index ];
                // Catches effects whose objects were destroyed outside the manager, since
                // destroyed Unity objects compare equal to null.
                if ( particleEffectSettings == null )
                {
                    allEffects.RemoveAt( index );
                    index--;
                    continue;
                }

                // && binds tighter than ||, so this reads (DestroyOnComplete and no live
                // particles) or (DestroyWithOwner and owner gone).
                if ( particleEffectSettings.DestroyOnComplete && !particleEffectSettings.ParticleSystem.IsAlive()
                    || particleEffectSettings.DestroyWithOwner && particleEffectSettings.Owner == null)
                {
                    TryPoolParticle( particleEffectSettings );
                    
                    allEffects.RemoveAt( index );
                    index--;
                    continue;
                }

                var obj = particleEffectSettings.gameObject;

                // Keeps the effect's active state in line with its owner's active-in-hierarchy
                // state.
                if ( particleEffectSettings.HideWithOwner && particleEffectSettings.Owner != null )
                {
                    if ( !particleEffectSettings.Owner.activeInHierarchy && obj.activeInHierarchy )
                    {
                        obj.SetActive( false );
                    }
                    else if ( particleEffectSettings.Owner.activeInHierarchy && !obj.activeInHierarchy )
                    {
                        obj.SetActive( true );
                    }
                }

                if ( particleEffectSettings.FollowStateEffects )
                {
                    if ( particleEffectSettings.AnimationController == null )
                    {
                        TryPoolParticle( particleEffectSettings );
                            
                        allEffects.RemoveAt( index );
                        index--;
                        continue;
                    }
                    
                    // Placed on the controller's current state effect bone, then moved 0.4 units
                    // against the camera's forward axis, that is, toward the camera.
                    particleEffectSettings.transform.position =
                        particleEffectSettings.AnimationController.GetBonePosition(
                            particleEffectSettings.AnimationController.GetStateEffectBone() );
                    
                    particleEffectSettings.transform.position += WytchCamera.Instance.transform.forward * -0.4f;
                    
                    particleEffectSettings.transform.rotation = Quaternion.LookRotation(
                        particleEffectSettings.AnimationController.GetBoneDirection(
                            particleEffectSettings.AnimationController.GetStateEffectBone() ) );

                    // Clearing these stops the bone and object follow blocks below from overriding
                    // the state effect placement, on this and every later frame.
                    particleEffectSettings.BoneToFollow = null;
                    particleEffectSettings.FollowBonePosition = false;
                    particleEffectSettings.FollowGameObject = false;
                }

                if ( particleEffectSettings.BoneToFollow != null )
                {
                    if ( particleEffectSettings.AnimationController == null )
                    {
                        // Skips the rest of this effect's update for this frame, including
                        // PlayCondition handling; the entry stays in the list.
                        continue;
                    }
                    
                    if ( particleEffectSettings.FollowBonePosition )
                    {
                        particleEffectSettings.transform.position =
                            particleEffectSettings.AnimationController.GetBonePosition(
                                particleEffectSettings.BoneToFollow );
                        particleEffectSettings.transform.position += WytchCamera.Instance.transform.forward * -0.4f;
                    }

                    if ( particleEffectSettings.FollowBoneRotation )
                    {
                        particleEffectSettings.transform.rotation = Quaternion.LookRotation(
                            particleEffectSettings.AnimationController.GetBoneDirection(
                                particleEffectSettings.BoneToFollow ) );
                    }
                }

                if ( particleEffectSettings.FollowGameObject )
                {
                    if ( particleEffectSettings.Owner == null )
                    {
                        // As above, a missing owner skips the remaining steps for this frame.
                        continue;
                    }

                    particleEffectSettings.transform.position = particleEffectSettings.Owner.transform.position;
                }

                // At most one PlayCondition call decides each frame. A playing effect whose
                // condition is false is stopped with its children and audio. A stopped effect
                // whose condition is true is started, but with CreateOnlyOnScreen set only while a
                // 3x3x3 box at its position is visible; otherwise it is retried next frame.
                if ( particleEffectSettings.PlayCondition != null )
                {
                    if ( particleEffectSettings.ParticleSystem.isPlaying &&
                         !particleEffectSettings.PlayCondition() )
                    {
                        particleEffectSettings.ParticleSystem.Stop(true);
                        
                        var audioSource = particleEffectSettings.GetComponentInChildren<AudioSource>();
                        if ( audioSource != null )
                        {
                            audioSource.Stop();
                        }
                    }
                    else if ( !particleEffectSettings.ParticleSystem.isPlaying &&
                              particleEffectSettings.PlayCondition() )
                    {
                        var objVisible = ObjectVisibility.Instance.IsBoundsVisible(
                            new Bounds( particleEffectSettings.ParticleSystem.transform.position,
                                new Vector3(3, 3, 3) ) );
                        if ( !particleEffectSettings.CreateOnlyOnScreen || objVisible )
                        {
                            particleEffectSettings.ParticleSystem.Play(true);
                            
                            var soundEmitter = particleEffectSettings.GetComponentInChildren<ParticleSoundEmitter>();
                            if ( soundEmitter != null )
                            {
                                soundEmitter.CheckToPlayAudio();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates an effect parented to obj that is kept even when spawned off screen, then
        /// attaches playCondition so Update starts and stops it; returns null if creation fails.
        /// </summary>
        public ParticleEffectSettings CreateReoccurringEffect( GameObject obj, 
            string effectName, 
            System.Func<bool> playCondition, 
            string boneName = null )
        {
            var particle = CreateEffect( obj, effectName, boneName, null, true);
            if ( particle == null )
            {
                Debug.Log( "Could not create reoccurring effect." );
                return null;
            }
            
            particle.PlayCondition = playCondition;
            
            return particle;
        }

        GameObject GetPooledInstance(GameObject original)
        {
            if (pools.ContainsKey(original))
                return pools[original].GetInstance();
            else
                return GameObject.Instantiate<GameObject>(original);
        }

        /// <summary>
        /// Returns null without spawning anything when the cap is reached, the name is not
        /// registered, a bone is asked for without a SpineAnimationController on obj, the bone
        /// cannot be found, or the bone is not visible.
        /// </summary>
        public ParticleEffectSettings CreateEffect( GameObject obj,
            string effectName,
            string boneName = null,
            Vector3? position = null,
            bool forReoccuringEffect = false)
        {
            if ( allEffects.Count >= MaxParticleEffects )
            {
                Debug.LogError( "Number of existing particle effects is equal to or greater than max: " + MaxParticleEffects );
                return null;
            }
            
            var animController = obj.GetComponent<SpineAnimationController>();
            
            if ( !Engine.ParticleEffects.TryGetValue( effectName, out var effect ) )
            {
                Debug.LogError(
                    "Particle manager could not find effect: " + effectName +
                    ". Ensure it is added to ParticleEffectSettingsPrefabs in the Engine prefab",
                    obj );
                return null;
            }
            
            if ( !string.IsNullOrEmpty( boneName ) &&  animController == null )
            {
                Debug.LogError( obj + " object needs spine animation controller to handle bones" );
                return null;
            }

            Bone bone = null;
            if ( !string.IsNullOrEmpty( boneName ) )
            {
                // For state effect prefabs the bone comes from the controller's state effect bone;
                // boneName then only decides that a bone is used at all.
                if ( effect.FollowStateEffects )
                    bone = animController.GetBone( animController.GetStateEffectBone() );
                else
                    bone = animController.GetBone( boneName );

                if ( bone == null )
                {
                    Debug.LogWarning( "Particle manager could not find bone " + boneName + " on " + obj.name );
                    return null;
                }

                if ( !bone.IsVisible )
                {
                    return null;
                }
            }

            // Visibility is tested with a 3-unit box around the explicit position if given,
            // otherwise around obj.
            var objVisible = ObjectVisibility.Instance.IsBoundsVisible(
                new Bounds( position.HasValue ? position.Value : obj.transform.position,
                    new Vector3( 3, 3, 3 ) ) );

            //can skip creating it if it's not on screen
            if ( effect.CreateOnlyOnScreen && !objVisible && !forReoccuringEffect )
            {
                return null;
            }
            
            GameObject go = GetPooledInstance( effect.gameObject );
            if ( forReoccuringEffect )
            {
                // Reoccurring effects move with obj through parenting.
                go.transform.parent = obj.transform;
            }
            go.gameObject.SetActive( true );    

            var ps = go.GetComponentInChildren<ParticleSystem>();
            if ( ps != null )
            {
                // An off-screen reoccurring effect is created stopped; the PlayCondition handling
                // in Update starts it once it is visible.
                if (forReoccuringEffect && !objVisible && effect.CreateOnlyOnScreen)
                {
                    if (ps.isPlaying)
                        ps.Stop();
                }
                else
                {
                    ps.Play();

                    var soundEmitter = ps.GetComponentInChildren<ParticleSoundEmitter>();
                    if ( soundEmitter != null )
                    {
                        soundEmitter.CheckToPlayAudio();
                    }
                }
            }
            
            // The instance root must carry ParticleEffectSettings. Its prefab must be set for
            // TryPoolParticle to pool the instance rather than destroy it.
            var particle = go.GetComponent<ParticleEffectSettings>();
            particle.prefab = effect.gameObject;

            // Placement priority is bone, then explicit position, then obj's position; a bone at
            // (2, 1, 0) places the effect at (2, 1, -0.1).
            if ( bone != null )
            {
                var bonePosition = animController.GetBonePosition( bone );
                
                var zTowardsEditor = new Vector3( 0, 0, -0.1f );
                
                go.transform.position = bonePosition + zTowardsEditor;

                // The follow flags are read from the instance's own settings, so following is
                // configured on the prefab, not by the caller.
                if ( particle.FollowBonePosition || particle.FollowBoneRotation )
                {
                    particle.BoneToFollow = bone;
                    particle.AnimationController = animController;
                }

                if ( particle.FollowStateEffects || particle.FollowBoneRotation )
                {
                    particle.AnimationController = animController;
                }
            }
            else if ( position.HasValue )
            {
                go.transform.position = position.Value;
            }
            else
            {
                go.transform.position = obj.transform.position;
            }

            // Owner is always set here; DestroyWithOwner, HideWithOwner and FollowGameObject in
            // Update all read it.
            particle.Owner = obj;

            allEffects.Add( particle );
            
            return particle;
        }

        /// <summary>
        /// Spawns at a fixed world position with no owner, bone or visibility test, and logs the
        /// cap as a warning rather than an error. Because Owner stays null, a prefab with
        /// DestroyWithOwner set is pooled on the next Update.
        /// </summary>
        public ParticleEffectSettings CreateEffectInWorld( string effectName, Vector3 position)
        {
            if ( allEffects.Count >= MaxParticleEffects )
            {
                Debug.LogWarning( "Number of existing particle effects is equal to or greater than max: " + MaxParticleEffects );
                return null;
            }
            
            if ( !Engine.ParticleEffects.TryGetValue( effectName, out var effect ) )
            {
                Debug.LogError(
                    "Particle manager could not find effect: " + effectName +
                    ". Ensure it is added to ParticleEffectSettingsPrefabs in the Engine prefab");
                return null;
            }

            GameObject go = GetPooledInstance( effect.gameObject );
            var ps = go.GetComponentInChildren<ParticleSystem>();
            go.gameObject.SetActive( true );
            if ( ps != null )
            {
                ps.Play();
            }
            var particle = go.GetComponent<ParticleEffectSettings>();
            particle.prefab = effect.gameObject;
            
            go.transform.position = position;

            allEffects.Add( particle );

            return particle;
        }

        /// <summary>
        /// Returns true if the object was pooled. Returns false if particle was null or had no
        /// prefab, and in the no-prefab case its object is destroyed instead. The caller must
        /// remove the entry from allEffects itself.
        /// </summary>
        private bool TryPoolParticle(ParticleEffectSettings particle)
        {
            if (particle != null)
            {
                if (particle.prefab)
                {
                    if (!pools.ContainsKey(particle.prefab))
                    {
                        // The first return of this prefab creates its pool parent under the
                        // manager with an identity local transform.
                        GameObject parent = new GameObject();
                        parent.transform.parent = this.transform;
                        parent.transform.localPosition = Vector3.zero;
                        parent.transform.localRotation = Quaternion.identity;
                        parent.transform.localScale = Vector3.one;
                        pools[particle.prefab] = new ParticlePool(parent, particle.prefab);
                    }
                    
                    // Lets components on the instance reset themselves before it is parked.
                    var pooledInterfaces = particle.gameObject.GetComponentsInChildren<OnPooledInterface>();
                    foreach (var pooled in pooledInterfaces)
                        pooled.OnPooled();
                    
                    var ps = particle.gameObject.GetComponentInChildren<ParticleSystem>();
                    if (ps != null)
                    {
                        // Clear removes live particles so a reused instance starts empty.
                        ps.Clear();
                        ps.Stop();
                    }
                    particle.gameObject.SetActive( false );
                    pools[particle.prefab].Return(particle.gameObject);
                    
                    return true;
                }
                else
                {
                    Object.Destroy(particle.gameObject);
                }
            }

            return false;
        }
        
        /// <summary>
        /// Only effects still tracked are pooled; anything else is ignored, so a second call for
        /// the same effect does nothing.
        /// </summary>
        public void RemoveParticleEffect( ParticleEffectSettings particle )
        {
            if (allEffects.Contains( particle ) )
            {
                allEffects.Remove( particle );
                TryPoolParticle(particle);
            }
        }
    }
}
