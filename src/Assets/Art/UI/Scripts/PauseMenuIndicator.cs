using UnityEngine;

namespace Wytchwood
{
    /// <summary>
    /// uses timescaleindependent update to function while paused. Very hacky, would ideally have a settings toggle menu
    /// </summary>
    public class PauseMenuIndicator : TimeScaleIndependentUpdate
    { }
}
