/*
 * Adds nothing to the base, so it only runs the shared timed lifecycle.
 */
using UnityEngine;
using MBEvents;

namespace Wytchwood
{
    public class MarkedAsThiefEffect : SpellEffect
    {
    }
}
