/*
 * Adds nothing to the base, so it runs the shared timed lifecycle unchanged.
 */
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class MuskEffect : SpellEffect
    {
    }
}
