/*
 * Adds nothing to the base, so only the shared timed lifecycle applies.
 */
using UnityEngine;

namespace Wytchwood
{
    public class TalkToGhostsEffect : SpellEffect
    {

    }
}
