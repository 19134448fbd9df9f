// Stand-in for Rewired (Rewired): a Player's actions (buttons/axes by action id) with host-settable input state, its controllers and maps.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        public class ControllerHelper
        {
            public class MapHelper
            {
                /// <summary>Stand-in only: the map categories currently enabled (all when none was ever set).</summary>
                public readonly HashSet<string> enabledCategories = new HashSet<string>();
                public bool allEnabled = true;

                public void SetAllMapsEnabled(bool state)
                {
                    allEnabled = state;
                    enabledCategories.Clear();
                }

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    if (state) enabledCategories.Add(categoryName);
                    else enabledCategories.Remove(categoryName);
                }
            }

            internal readonly List<Joystick> joysticks = new List<Joystick>();
            internal Controller lastActive;
            public MapHelper maps { get; } = new MapHelper();
            public IList<Joystick> Joysticks { get { return joysticks; } }

            public Controller GetLastActiveController() { return lastActive; }
        }

        class ActionState
        {
            public float value, pressTime;
            public bool pressed, changed;
            public int setFrame, edgeFrame = -1;
        }

        /// <summary>Seconds a button must be held before GetButtonShortPress is true.</summary>
        public static float ShortPressTime = 0.25f;
        const float ButtonThreshold = 0.5f;

        public ControllerHelper controllers { get; } = new ControllerHelper();
        readonly Dictionary<int, ActionState> actions = new Dictionary<int, ActionState>();

        /// <summary>Stand-in only: presses or releases the action's button (from the given controller, default keyboard).
        /// GetButtonDown/Up are true during the next frame only.</summary>
        public void SetButton(int actionId, bool down, Controller source = null)
        {
            SetAxis(actionId, down ? 1 : 0, source);
        }

        /// <summary>Stand-in only: sets the action's axis value (-1..1); beyond ±0.5 it also counts as a (negative) button.</summary>
        public void SetAxis(int actionId, float value, Controller source = null)
        {
            if (!actions.TryGetValue(actionId, out ActionState s))
                actions[actionId] = s = new ActionState();
            bool pressed = value >= ButtonThreshold;
            if (pressed != s.pressed)
            {
                s.pressed = pressed;
                s.changed = true;
                s.setFrame = Time.frameCount;
                s.edgeFrame = -1;
                if (pressed) s.pressTime = Time.realtimeSinceStartup;
            }
            s.value = value;
            if (value != 0) controllers.lastActive = source ?? ReInput.controllers.Keyboard;
        }

        // True on the one frame the last press/release is seen: the first frame read after it was set (set between
        // frames or during one), never later than the frame after it was set.
        bool IsEdgeFrame(ActionState s)
        {
            int frame = Time.frameCount;
            if (s.edgeFrame < 0)
                s.edgeFrame = Math.Min(frame, s.setFrame + 1);
            return s.edgeFrame == frame;
        }

        ActionState Get(int actionId)
        {
            return actions.TryGetValue(actionId, out ActionState s) ? s : null;
        }

        public float GetAxis(int actionId) { return Get(actionId)?.value ?? 0; }
        public bool GetButton(int actionId) { return Get(actionId)?.pressed ?? false; }

        public bool GetButtonDown(int actionId)
        {
            ActionState s = Get(actionId);
            return s != null && s.pressed && IsEdgeFrame(s);
        }

        public bool GetButtonUp(int actionId)
        {
            ActionState s = Get(actionId);
            return s != null && !s.pressed && s.changed && IsEdgeFrame(s);
        }

        /// <summary>True while the button is held, once it has been held ShortPressTime seconds.</summary>
        public bool GetButtonShortPress(int actionId)
        {
            ActionState s = Get(actionId);
            return s != null && s.pressed && Time.realtimeSinceStartup - s.pressTime >= ShortPressTime;
        }

        public bool GetAnyButton()
        {
            foreach (var s in actions.Values)
                if (s.pressed) return true;
            return false;
        }

        public bool GetAnyButtonDown()
        {
            foreach (int actionId in actions.Keys)
                if (GetButtonDown(actionId)) return true;
            return false;
        }

        public bool GetAnyNegativeButton()
        {
            foreach (var s in actions.Values)
                if (s.value <= -ButtonThreshold) return true;
            return false;
        }
    }
}
