/*
 * Adds nothing to SpellAction, so it behaves as the base action.
 */
using UnityEngine;

namespace Wytchwood
{
    public class TimeWinderAction : SpellAction
    {
    }
}
