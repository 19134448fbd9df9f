/*
 * Blends the scene's lighting between a day setup and a night setup by one factor t, where 0 is
 * day and 1 is night. While playing, Update takes t from the time manager's conclusion progress
 * every frame, and the post-processing render event re-applies it. In the editor, Awake shows the
 * day state. Each blend moves the active lights, the ambient colour and the fog together, and it
 * caches t so that tiny changes are skipped.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Wytchwood {
[ExecuteInEditMode]
public class Lighting : MonoBehaviour
{
    public PostProcessProfile PostProfile;
    public Transform ActiveLights;
    public Transform DayLights;
    public Transform NightLights;
    public Color DayAmbient;
    public Color NightAmbient;

    [HideInInspector]
    public FogSettings DayFogSettings;
    [HideInInspector]
    public FogSettings NightFogSettings;

    /// <summary>
    /// Starts at -1, so the first play-mode Transition with any t from 0 to 1 differs by more than
    /// transStep and is applied.
    /// </summary>
    float lastT = -1;
    float transStep = 0.001f;
    UnityStandardAssets.ImageEffects.GlobalFog globalFog;

    void Awake()
    {
        if ( Engine.Instance != null )
        {
            globalFog = Engine.Instance.Fog;
        }
        else
        {
            globalFog = FindObjectOfType<UnityStandardAssets.ImageEffects.GlobalFog>();
        }

        // Outside play mode the render event is not subscribed, so the day state (t = 0) is
        // applied once here instead.
        if ( Application.isPlaying )
        {
            RenderEvents.Instance.SetPostProcessing.AddListener( RenderEvent_SetPostProcessing );
        }
        else
        {
            Transition( 0 );
        }
    }
    void Start()
    {
        if ( PostProfile == null )
        {
            Debug.LogError( "Post Process not set" );
            return;
        }
        if ( PostQualitySettings.Instance != null )
        {
            PostQualitySettings.Instance.Volume.sharedProfile = PostProfile;
        }
    }
    void Update()
    {
        if ( Application.isPlaying && TimeManager.Instance != null )
        {
            Transition( TimeManager.Instance.ConclusionProgress );
        }
    }
    /// <summary>
    /// Each active light is blended from the day and night lights at the same child index, so
    /// DayLights and NightLights need at least as many children as ActiveLights. In play mode a
    /// call is skipped unless t has moved more than transStep since the last applied value, and
    /// this holds for the render-event refresh too. In the editor every call is applied. A passed
    /// globalFog replaces the cached one for this call only.
    /// </summary>
    public void Transition( float t, UnityStandardAssets.ImageEffects.GlobalFog globalFog = null )
    {
        bool doTransition = true;

        if ( globalFog == null )
        {
            globalFog = this.globalFog;
        }

        if ( Application.isPlaying )
        {
            doTransition = Mathf.Abs( t - lastT ) > transStep;
        }
        if ( doTransition )
        {
            for ( int i = 0; i < ActiveLights.childCount; i++ )
            {
                var light = ActiveLights.GetChild( i ).GetComponent<Light>();
                var dayLight = DayLights.GetChild( i ).GetComponent<Light>();
                var nightLight = NightLights.GetChild( i ).GetComponent<Light>();
                var dayRot = dayLight.transform.rotation.eulerAngles;
                var nightRot = nightLight.transform.rotation.eulerAngles;
                // LerpAngle takes the short way round on each axis: a day y of 350 and a night y
                // of 10 at t 0.5 give 0, not 180.
                var rot = new Vector3( Mathf.LerpAngle( dayRot.x, nightRot.x, t ),
                                       Mathf.LerpAngle( dayRot.y, nightRot.y, t ),
                                       Mathf.LerpAngle( dayRot.z, nightRot.z, t ) );
                LightE.Lerp( light, dayLight, nightLight, t );
                light.transform.rotation = Quaternion.Euler( rot );
            }
            RenderSettings.ambientLight = Color.Lerp( DayAmbient, NightAmbient, t );

            FogLerp( globalFog, DayFogSettings, NightFogSettings, t );

            lastT = t;
        }
    }
    /// <summary>
    /// Fog colour is global render state, while height, density and start distance are set on the
    /// given fog component. Nothing changes if either settings object or the component is null.
    /// </summary>
    public void FogLerp( UnityStandardAssets.ImageEffects.GlobalFog globalFog, FogSettings settingsA, FogSettings settingsB, float t )
    {
        if ( settingsA == null || settingsB == null || globalFog == null )
        {
            return;
        }

        RenderSettings.fogColor = Color.Lerp( settingsA.Color, settingsB.Color, t );
        globalFog.height = Mathf.Lerp( settingsA.Height, settingsB.Height, t );
        globalFog.heightDensity = Mathf.Lerp( settingsA.HeightDensity, settingsB.HeightDensity, t );
        globalFog.startDistance = Mathf.Lerp( settingsA.StartDistance, settingsB.StartDistance, t );
    }
    void RenderEvent_SetPostProcessing()
    {
        Transition( TimeManager.Instance.ConclusionProgress );
    }
}
}
