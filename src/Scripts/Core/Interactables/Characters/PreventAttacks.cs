/*
 * Timed flag that removes itself once game time passes removeAt; UpdateTime restarts the countdown
 * from the current time.
 */
using UnityEngine;

namespace Wytchwood
{
    public class PreventAttacks : CharacterFlag
    {
        public float Time;
        private float removeAt;

        private void Start()
        {
            UpdateTime(Time);
        }

        private void Update()
        {
            if(UnityEngine.Time.time > removeAt)
                Destroy(this);
        }

        public void UpdateTime(float time)
        {
            Time = time;
            // The Time field hides UnityEngine.Time, hence the full name here. For example, a call
            // at time 10 with 3 seconds means removal after time 13.
            removeAt = UnityEngine.Time.time + time;
        }
    }
}
