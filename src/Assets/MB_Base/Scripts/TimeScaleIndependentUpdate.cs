namespace Wytchwood
{
    using UnityEngine;

    // A behaviour that keeps its own clock running while Time.timeScale is 0 (menus, pause screens).
    public class TimeScaleIndependentUpdate : MonoBehaviour
    {
        // When set, deltaTime is 0 while the application is paused (OnApplicationPause).
        public bool pauseWhenGameIsPaused = true;
        protected float deltaTime;
        protected float realtimeSinceStartup;
        private bool applicationPaused;

        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {
            realtimeSinceStartup = Time.realtimeSinceStartup;
            deltaTime = pauseWhenGameIsPaused && applicationPaused ? 0f : Time.unscaledDeltaTime;
        }

        private void OnApplicationPause(bool paused)
        {
            applicationPaused = paused;
        }
    }
}
