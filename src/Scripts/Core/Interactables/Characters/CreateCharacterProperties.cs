/*
 * Plain class, not a component, with no members.
 */
using UnityEngine;

namespace Wytchwood
{
    public class CreateCharacterProperties
    {
    }
}
