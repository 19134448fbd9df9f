/*
 * Shared AI tuning asset. DownforceOnThrow defaults to minus Earth's gravity in metres per second
 * squared.
 */
using UnityEngine;

namespace Wytchwood
{
    public class CharacterAISettings : ScriptableObject
    {
        public int MaxTrackResults = 64;
        public float DownforceOnThrow = -9.81f;
        public float StandardThrowDrag = 0.5f;
        public float InspectorObjectDistance = 10f;
    }
}
