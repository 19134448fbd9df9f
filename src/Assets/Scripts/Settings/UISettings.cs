/*
 * Asset collecting UI tuning values. It holds curves and timings for the pause and interact
 * timers, colours for overlays and the spell bar, and layout offsets for the tracker, spell bar,
 * containers and crafting grid. It also holds fade times, map and fog-of-war values, console
 * message lifetimes and font size, and input hold timings.
 */
using UnityEngine;

namespace Wytchwood
{
    public class UISettings : ScriptableObject
    {
        public AnimationCurve PauseCurve;
        
        [Range(0, 5)]
        public float PauseTime;
        public AnimationCurve InteractTimerCurve;
        public float maxNotificationTime;
        
        /// <summary>
        /// Colour components run from 0 to 1, so 255f/255f is 1 and 0f/255f is 0, giving an orange
        /// of (1, 0.59, 0, 1).
        /// </summary>
        public Color Orange = new Color(255f/255f, 0.59f, 0f/255f, 255f/255f);
        public Color DisabledSpellBarButtonIconColor = new Color(0.2f, 0.2f, 0.2f, 1);

        public Vector3 TrackerIngredientPos = new Vector3(-100, -240f, 0f);

        public Vector2 SpellbarArrowAnchor = new Vector2(34f, 70f);

        public float SpellbarLabelOffset = -80f;
        public float TrackerIngredientPadding = 100f;

        public Color OverlayOnColor = new Color(0, 0, 0, 0.4f);
        public Color OverlayOffColor = Color.clear;
        
        /// <summary>
        /// Alpha 0.99 leaves the interaction overlay almost opaque, against 0.4 for the normal
        /// overlay and 0.5 for pause.
        /// </summary>
        public Color OverlayInteractionOnColor = new Color(0, 0, 0, 0.99f);
        public Color OverlayInteractionOffColor = Color.clear;
        
        public Color OverlayPauseColor = new Color(0, 0, 0, 0.5f);

        public float OverlayDisplayTime = 0.4f;

        public float ScreenFlashIntensity = 80;

        public float ContainerOffscreenOffset = -500f;
        public float ContainerOnscreenOffset = 24f;

        public float CraftingSpacingX = 150f;
        public float CraftingSpacingY = 112f;

        public float CraftedItemAnimTime = 0.25f; // animation duration when you crafted something
        public int CursorInventoryCapacity = 10; // this determines whether the item will be destroyed or added to the inventory when it's dropped on the inventory hud item slot

        public float ScreenFadeTime = 0.7f;
        public float LongScreenFadeTime = 4f;

        /// <summary>
        /// Map defaults: MapSize 4096, fog-of-war scale 10, and zoom between 0.5 and 1.5.
        /// </summary>
        public int MapSize = 4096;
        public int FogOfWarMapScale = 10;
        public float MapMouseMoveSpeed = 2;
        public float MapMoveSpeed = 1;
        public float MapZoomSpeed = 1;
        public float MinZoomSize = 0.5f;
        public float MaxZoomSize = 1.5f;
        [Range(0, 10)] public float FogOfWarUpdateTime = 1.5f;

        /// <summary>
        /// Range attributes limit these lifetimes to 0 through 60 in the inspector.
        /// </summary>
        [Range(0, 60)] public float DefaultConsoleMessageLifetime = 5f;
        [Range(0, 60)] public float ShortConsoleMessageLifetime = 2f;
        [Range(0, 60)] public float LongConsoleMessageLifetime = 10f;

        public float maxNotificationConfirmationTime = 3f;

        public int DefaultConsoleFontSize = 36;

        public float InputHoldTime = 1.2f;
        public float HoldTimeBetweenInputs = 0.3f;

        public float InteractTimerTime = 0.5f;
        public float InteractTimerTriggerTime = 1f;
        public float InteractTimerCancel = 0.5f;
        
        // clock ui
        public float ClockStartingAngle = 180f;
    }
}
