/*
 * Drives the main gameplay camera. Awake publishes the alpha-mask texture and subscribes to the
 * engine's focus, unfocus, slow-zoom, shake, flash and freeze events. Start waits for the engine,
 * then points both this camera and the sibling _CameraTarget at the player. Each unfrozen frame,
 * Update eases toward a point height above and distance behind the followed transform, adds
 * optional sway, and publishes the GPU view-projection matrix for shaders. The event handlers
 * retune height, distance and speed, toggle the target's pause, and run DOTween shakes, moves and
 * overlay flashes.
 */
namespace Wytchwood;

using UnityEngine;
using MBEvents;
using DG.Tweening;
using System.Collections;
using UnityStandardAssets.ImageEffects;
using Wytchwood.Extensions;
using DG.Tweening.Plugins.Options;

public class WytchCamera : MonoBehaviourSingleton<WytchCamera>
{
    // Settings
    [Range(0f, 1f)]
    public float speed;
    /// <summary>
    /// This is the offset behind the followed transform along negative Z. The focus handlers
    /// overwrite it and height from the engine's camera settings.
    /// </summary>
    public float distance;
    public float height;
    /// <summary>
    /// The distance from the camera target, along the target-to-camera direction, that
    /// GetUnfocusedPos returns.
    /// </summary>
    public float UnfocusedDistance = 18f;
    public Transform characterToFollow;
    public Texture2D overlayTexture;
    public Shader overlayShader;
    public Texture2D AlphaMask;
    public Texture2D AlphaMaskBlank;

    private CameraTarget cameraTarget;

    // Values
    bool freeze = false;
    /// <summary>
    /// Each axis has a sway amplitude (up to 0.01) and an oscillation frequency (up to 0.5) read by
    /// Wobble; a zero amplitude gives no sway on that axis.
    /// </summary>
    [Range(0f, 0.01f)]
    public float xWobbleOffset = 0;
    [Range(0f, 0.5f)]
    public float xFreq = 0f;
    [Range(0f, 0.01f)]
    public float yWobbleOffset = 0;
    [Range(0f, 0.5f)]
    public float yFreq = 0f;
    [Range(0f, 0.01f)]
    public float zWobbleOffset = 0;
    [Range(0f, 0.5f)]
    public float zFreq = 0f;


    // Gettters & Setters
    public Camera CameraComponent;

    protected override void Awake()
    {
        base.Awake();

        // The parent must have a child named _CameraTarget that carries a CameraTarget, or this
        // line throws.
        cameraTarget = transform.parent.Find("_CameraTarget").GetComponent<CameraTarget>();

        // The normal mask is used at start; DisableAlphaCutout swaps it for the blank one.
        Shader.SetGlobalTexture("_AlphaMask", AlphaMask);
        Engine.Instance.Event_FocusCamera.AddListener(WorldEvent_FocusCamera);
        Engine.Instance.Event_UnfocusCamera.AddListener(WorldEvent_UnfocusCamera);
        Engine.Instance.Event_SlowZoom.AddListener(WorldEvent_SlowZoom);
        Engine.Instance.Event_CameraShake.AddListener(WorldEvent_CameraShake);
        Engine.Instance.Event_CameraFlash.AddListener(WorldEvent_CameraFlash);
        Engine.Instance.Event_CameraFreeze.AddListener(WorldEvent_CameraFreeze);
    }

    IEnumerator Start()
    {
        // Polls every 0.01 seconds, and reads Player.Instance only after the engine reports ready.
        while (Engine.Instance.IsReady == false)
            yield return new WaitForSeconds(0.01f);

        characterToFollow = Player.Instance.transform;
        cameraTarget.ObjectToFollow = Player.Instance.gameObject;
    }

    void Update()
    {
        // While frozen, neither the position nor MainCameraVP is updated.
        if (freeze)
            return;

        Vector3 target = Vector3.zero;

        if (characterToFollow != null)
        {
            // The follow point: a player at (2,0,5) with height 8 and distance 12 gives (2,8,-7).
            Vector3 posPlayer = characterToFollow.transform.position + new Vector3(0, height, -distance);

            // speed is the fraction of the remaining gap closed each frame, not scaled by time; at
            // 0.075, a gap of 10 units shrinks to 9.25 after one frame.
            target = Vector3.Lerp(transform.position, posPlayer, speed);
            // The sway is added after the lerp, so it also becomes part of the next frame's
            // starting position.
            target += Wobble();

            transform.position = target;
        }


        // Set Matrix
        const bool kUseDX11Normals = false;   // Use DX11/12-style normals everywhere (ie, do not flip for OpenGL)
        // The GPU-adjusted projection is multiplied by the view matrix and published globally as
        // MainCameraVP.
        Matrix4x4 viewProj = GL.GetGPUProjectionMatrix(CameraComponent.projectionMatrix, kUseDX11Normals) * CameraComponent.worldToCameraMatrix;
        Shader.SetGlobalMatrix("MainCameraVP", viewProj);

    }

    /// <summary>
    /// true swaps in the blank mask and false restores the normal one; the change reaches every
    /// shader that reads _AlphaMask.
    /// </summary>
    public void DisableAlphaCutout(bool toggle)
    {
        if (toggle)
        {
            Shader.SetGlobalTexture("_AlphaMask", AlphaMaskBlank);
        }
        else
        {
            Shader.SetGlobalTexture("_AlphaMask", AlphaMask);
        }
    }

    /// <summary>
    /// Changes only what Update eases toward; cameraTarget.ObjectToFollow is left as it is.
    /// </summary>
    public void SetFollow(Transform trans)
    {
        this.characterToFollow = trans;
    }

    public void ResetFollow()
    {
        this.characterToFollow = Player.Instance.transform;
    }

    /// <summary>
    /// Returns zero when camera sway is off in preferences. Otherwise each axis oscillates between
    /// minus and plus its offset at its own frequency.
    /// </summary>
    public Vector3 Wobble()
    {
        if (PreferencesManager.Data.CameraSway == false)
        {    
            return Vector3.zero;
        }

        float xWobble = MathE.Oscillate(-xWobbleOffset, xWobbleOffset, xFreq);
        float yWobble = MathE.Oscillate(-yWobbleOffset, yWobbleOffset, yFreq);
        float zWobble = MathE.Oscillate(-zWobbleOffset, zWobbleOffset, zFreq);

        return new Vector3(xWobble, yWobble, zWobble);
    }

    /// <summary>
    /// Snaps at once to the player's follow point, with no easing and no sway.
    /// </summary>
    public void SetFocusToPlayer()
    {
        GameObject objToFollow = Player.Instance.gameObject;
        if (objToFollow == null)
        {
            return;
        }

        Vector3 posPlayer = objToFollow.transform.position + new Vector3(0, height, -distance);
        gameObject.transform.position = posPlayer;
    }

    /// <summary>
    /// Duration and magnitude come from the engine's camera settings for each size. Sizes not
    /// listed keep 1, 1 and 1.
    /// </summary>
    private void Shake(CameraShakeSize size = CameraShakeSize.SMALL)
    {
        float duration = 1f;
        float Magnitude = 1f;
        // This local value shadows the follow-speed field and leaves that field unchanged.
        float speed = 1f;

        switch (size)
        {
            case CameraShakeSize.TEENY:
                    duration = Engine.Instance.CameraSettings.TeenyShakeDuration;
                    Magnitude = Engine.Instance.CameraSettings.TeenyShakeMagnitude;
                    speed = 15f;
                break;

            case CameraShakeSize.SMALL:
                duration = Engine.Instance.CameraSettings.SmallShakeDuration;
                Magnitude = Engine.Instance.CameraSettings.SmallShakeMagnitude;
                speed = 30f;
                break;

            case CameraShakeSize.MEDIUM:
                duration = Engine.Instance.CameraSettings.MediumShakeDuration;
                Magnitude = Engine.Instance.CameraSettings.MediumShakeMagnitude;
                speed = 50f;
                break;

            case CameraShakeSize.LARGE:
                duration = Engine.Instance.CameraSettings.LargeShakeDuration;
                Magnitude = Engine.Instance.CameraSettings.LargeShakeMagnitude;
                speed = 75f;
                break;

            case CameraShakeSize.VLAMBEER:
                duration = Engine.Instance.CameraSettings.VlambeerShakeDuration;
                Magnitude = Engine.Instance.CameraSettings.VlambeerShakeMagnitude;
                speed = 90f;
                break;
        }

        // The arguments are duration, strength, vibrato fixed at 10, the local speed as DOTween's
        // randomness in degrees, no snapping, and fade-out on.
        CameraComponent.transform.DOShakePosition(duration, Magnitude, 10, speed, false, true);
    }

    /// <summary>
    /// Reuses or adds a ScreenOverlay on the camera and starts it at the configured flash
    /// intensity. It then tweens the intensity to zero over fadeTime, and FlashComplete removes the
    /// overlay.
    /// </summary>
    private void Flash(float fadeTime)
    {
        ScreenOverlay overlay = CameraComponent.gameObject.GetComponent<ScreenOverlay>();

        if (overlay == null)
        {
            overlay = CameraComponent.gameObject.AddComponent<ScreenOverlay>();
        }

        overlay.texture = overlayTexture;
        overlay.intensity = Engine.Instance.UISettings.ScreenFlashIntensity;
        overlay.blendMode = ScreenOverlay.OverlayBlendMode.Overlay;
        overlay.overlayShader = overlayShader;

        // The tween runs on scaled time, so this fade halts while the time scale is zero, unlike
        // the unscaled slow-zoom move.
        DOTween.To(() => overlay.intensity, x => overlay.intensity = x, 0, fadeTime).SetEase(Ease.OutCirc).OnComplete(FlashComplete);
    }

    private void FlashComplete()
    {
        ScreenOverlay overlay = CameraComponent.gameObject.GetComponent<ScreenOverlay>();
        if (overlay != null)
        {
            Destroy(overlay);
        }
    }

    /// <summary>
    /// For example, a target at the origin, a camera at (0,6,-8) and an UnfocusedDistance of 18
    /// give direction (0,0.6,-0.8) and a result of (0,10.8,-14.4). If the camera sits on the
    /// target, the direction is zero and the target's own position is returned.
    /// </summary>
    private Vector3 GetUnfocusedPos()
    {
        var targetPos = cameraTarget.transform.position;
        var dirToCam = (transform.position - targetPos).normalized;
        Vector3 unfocusedPos = targetPos + (dirToCam * UnfocusedDistance);

        return unfocusedPos;
    }

    #region Camera Events
        /// <summary>
        /// Restores the close follow. It can snap to the player, then sets speed to 0.075 and the
        /// default height and distance, assigns the player to the target if the target follows
        /// nothing, and pauses the target.
        /// </summary>
        void WorldEvent_FocusCamera(bool setStartPosition)
        {
            if (setStartPosition)
            {
                SetFocusToPlayer();
            }

            speed = 0.075f;

            height = Engine.Instance.CameraSettings.DefaultCameraHeight;
            distance = Engine.Instance.CameraSettings.DefaultCameraDistance;

            // Ugly...
            if(Screen.height < 1000)
            {
                // On screens under 1000 pixels tall, defaults of 10 and 14 become 8.2 and 11.48.
                height *= 0.82f;
                distance *= 0.82f;
            }

            if(cameraTarget.ObjectToFollow == null)
                cameraTarget.ObjectToFollow = Player.Instance.gameObject;

            cameraTarget.Pause = true;
        }

        /// <summary>
        /// zoomLevel from 0 to 1 maps to a multiplier of 1x to 2x on the defaults, so 0.5 gives
        /// 1.5x; Lerp clamps values outside that range. With toggle false the plain defaults are
        /// used, without FocusCamera's small-screen cut.
        /// </summary>
        public void SetCamDistance(bool toggle, float zoomLevel)
        {
            float powerUp = Mathf.Lerp(1f, 2f, zoomLevel);

            if (toggle == false)
            {
                height = Engine.Instance.CameraSettings.DefaultCameraHeight;
                distance = Engine.Instance.CameraSettings.DefaultCameraDistance;
            }
            else
            {
                height = Engine.Instance.CameraSettings.DefaultCameraHeight * powerUp;
                distance = Engine.Instance.CameraSettings.DefaultCameraDistance * powerUp;
            }
        }

        /// <summary>
        /// Can snap the target onto the object it follows, then halves the current height and
        /// distance and unpauses the target. The halving compounds, so two calls with no refocus in
        /// between leave a quarter.
        /// </summary>
        void WorldEvent_UnfocusCamera(bool setStartPosition)
        {
            if (setStartPosition)
            {
                if (cameraTarget.ObjectToFollow != null)
                {
                    cameraTarget.transform.position = cameraTarget.ObjectToFollow.transform.position;
                }
            }

            distance *= 0.5f;
            height *= 0.5f;

            cameraTarget.Pause = false;

            var unfocusedPos = GetUnfocusedPos();
        }
        /// <summary>
        /// Cuts speed to 1% (0.075 becomes 0.00075) and halves height and distance. It then moves
        /// the target on unscaled time over 10 seconds to the unfocused point taken from the
        /// current camera position.
        /// </summary>
        void WorldEvent_SlowZoom(bool setStartPosition)
        {
            if (setStartPosition)
            {
                cameraTarget.transform.position = cameraTarget.ObjectToFollow.transform.position;
            }

            speed *= 0.01f;
            distance *= 0.5f;
            height *= 0.5f;

            cameraTarget.transform.DOMove(GetUnfocusedPos(), 10f).SetUpdate(true);
        }

        void WorldEvent_CameraShake(CameraShakeSize size)
        {
            Shake(size);
        }

        void WorldEvent_CameraFlash(float fadeTime)
        {
            Flash(fadeTime);
        }

        void WorldEvent_CameraFreeze(bool frozen)
        {
            freeze = frozen;
        }

    #endregion
}
