using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    // On a creature that was warned of threats; removes itself when its time runs out.
    public class Alerted : CharacterFlag
    {
        public float TimeLeft = 8f;
        public List<KeyWord> Threats = new List<KeyWord>();

        public void SetThreats(List<KeyWord> threats)
        {
            // Keeps the caller's list itself, so later changes to that list show here.
            Threats = threats;
        }

        private void Update()
        {
            TimeLeft -= Time.deltaTime;
            if (TimeLeft <= 0f)
            {
                Destroy(this);
            }
        }
    }
}
