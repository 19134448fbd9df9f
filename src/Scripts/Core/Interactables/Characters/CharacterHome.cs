/*
 * Empty marker component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Wytchwood
{
    public class CharacterHome : MonoBehaviour
    {

    }
}
