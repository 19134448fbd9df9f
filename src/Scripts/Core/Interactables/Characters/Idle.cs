/*
 * Temporary Idle flag that removes itself after TimeToLive seconds, except on the player's own
 * object, where it never counts down.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Idle : CharacterFlag
    {
        public float TimeToLive = 2f;

        private void Update()
        {
            if (this.gameObject == Player.Instance.gameObject)
                return;

            if (TimeToLive <= 0f)
                Destroy(this);

            TimeToLive -= Time.deltaTime;
        }
    }
}
