namespace Wytchwood
{
    using UnityEngine;

    // A behaviour that keeps its own clock running while Time.timeScale is 0 (menus, pause screens).
    public class TimeScaleIndependentUpdate : MonoBehaviour
    {
        // Set by subclasses; this host never pauses the application, so the clock always runs.
        public bool pauseWhenGameIsPaused = true;
        protected float deltaTime;
        protected float realtimeSinceStartup;

        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {
            realtimeSinceStartup = Time.realtimeSinceStartup;
            deltaTime = Time.unscaledDeltaTime;
        }
    }
}
