/*
 * Drives footstep effects for the moving object it sits on. It gathers every MeshRenderer whose
 * shared material uses the wind shader found in Start into a list, rebuilt when a scene loads and
 * emptied when one unloads. Each time the object has moved more than EmitDistance since the last
 * step, Update spawns the configured particle effect through ParticleEffectManager. It then
 * publishes the step position and time as global shader values and plays a rustle sound on nearby
 * foliage if any is found.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Wytchwood
{
    public class FoliageEffectController : MonoBehaviour
    {
        public float EmitDistance = 1f;
        public ParticleEffectSettings ParticleEffect;
        
        [Range( 0, 5 )] public float AudioTriggerDistance = 1;

        /// <summary>
        /// Position of the last step; movement is measured from here, not from the previous frame.
        /// </summary>
        private Vector3 lastEmitPos;

        private Shader windShader;
        private List<Transform> foliage = new List<Transform>();
        
        private string particleEffectName;

        void Start()
        {
            lastEmitPos = transform.position;
            windShader = Shader.Find( "Gorgon/CutoutWind" );
            InitFoliage();
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += onSceneLoaded;
            UnityEngine.SceneManagement.SceneManager.sceneUnloaded += onSceneUnloaded;
            if ( ParticleEffect != null )
            {
                particleEffectName = ParticleEffect.name;
            }
        }

        private void onSceneUnloaded( UnityEngine.SceneManagement.Scene oldScene )
        {
            foliage.Clear();
        }

        void onSceneLoaded( UnityEngine.SceneManagement.Scene newScene, UnityEngine.SceneManagement.LoadSceneMode mode )
        {
            InitFoliage();
        }
        
        void Update()
        {
            // Uses straight-line distance, so with EmitDistance 1 and 0.3 units of travel per
            // frame a step fires on the fourth frame (1.2 > 1).
            if ( Vector3.Distance( transform.position, lastEmitPos ) > EmitDistance )
            {
                ParticleEffectManager.Instance.CreateEffect( gameObject, particleEffectName );
                lastEmitPos = transform.position;

                var target = FindFoliage( 0.5f, true );
                
                Shader.SetGlobalVector( "_LastStepPos", lastEmitPos );
                Shader.SetGlobalFloat( "_LastStepTime", Time.time );

                if ( target )
                {
                    PlayBushRustle( target );
                }
            }
        }

        void InitFoliage()
        {
            var foliageMeshes = GameObject.FindObjectsOfType<MeshRenderer>();
            foreach ( var mesh in foliageMeshes )
            {
                if ( mesh != null && mesh.sharedMaterial != null && mesh.sharedMaterial.shader == windShader )
                {
                    foliage.Add( mesh.transform);
                }
            }
        }

        /// <summary>
        /// With any false this returns the nearest transform closer than minDistance, because
        /// minDistance shrinks to each better match. With any true it returns the first one in list
        /// order under the limit, so distances 0.4 then 0.2 with limit 0.5 give the 0.4 one.
        /// Returns null if the list is empty or nothing qualifies.
        /// </summary>
        Transform FindFoliage( float minDistance = float.PositiveInfinity, bool any = false  )
        {
            Transform closestFoliage = null;
            var playerPos = transform.position;
            foreach ( var meshTransform in foliage )
            {
                var distance = Vector3.Distance( meshTransform.position, playerPos );
                if ( distance < minDistance )
                {
                    closestFoliage = meshTransform;
                    minDistance = distance;
                    if ( any )
                    {
                        break;
                    }
                }
            }
            return closestFoliage;
        }

        void PlayBushRustle( Transform target )
        {
            WytchAudio.PostEvent( "Play_Bush_Rustle", target.gameObject, false );
        }

    }
}
