using UnityEngine;

namespace Wytchwood
{
    // Timings of the storybook sequence: intro/outro fades, page image reveal/hide, and text typing speed.
    public class StorybookSettings : ScriptableObject
    {
        public float IntroDuration = 1f;
        public float OutroDuration = 1f;
        public float ImageRevealDuration = 0.5f;
        public float ImageHideDuration = 0.5f;
        public float CharacterTime = 0.03f;
        public float PunctuationTime = 0.25f;
        public string PunctuationCharacters = ".,!?;:";

        public float GetTimeForCharacter(char c)
        {
            return PunctuationCharacters.IndexOf(c) >= 0 ? PunctuationTime : CharacterTime;
        }
    }
}
