using UnityEngine;

namespace Wytchwood
{
    // On a defeated character; unless AutoRemove is cleared it goes once TimeLeft runs out.
    public class Defeated : CharacterFlag
    {
        public bool AutoRemove = true;
        public float TimeLeft = 5f;

        private void Update()
        {
            // TimeLeft only counts down while AutoRemove is set; the && skips the decrement
            // otherwise.
            if (AutoRemove && (TimeLeft -= Time.deltaTime) <= 0f)
            {
                Destroy(this);
            }
        }
    }
}
