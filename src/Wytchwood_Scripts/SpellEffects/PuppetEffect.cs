/*
 * Adds nothing to the base, so it runs the shared timed lifecycle unchanged.
 */
using UnityEngine;

namespace Wytchwood
{
    public class PuppetEffect : SpellEffect
    {
    }
}
