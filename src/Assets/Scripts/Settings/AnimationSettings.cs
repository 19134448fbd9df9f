/*
 * Asset holding one animation limit, MaxSpineTracks, which defaults to 20.
 */
using UnityEngine;

namespace Wytchwood
{
    public class AnimationSettings : ScriptableObject
    {
        public int MaxSpineTracks = 20;
    }
}
