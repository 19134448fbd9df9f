/*
 * Per-object footstep settings: the step type and a dust effect name.
 */
using UnityEngine;

namespace Wytchwood
{
    public class FootstepData : MonoBehaviour
    {
        public FootstepType footstepType;
        public string ParticleEffect = "walk_dust";
    }
}
