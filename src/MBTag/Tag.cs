/*
 * Empty MonoBehaviour base for marker components that are told apart by type alone.
 */
using UnityEngine;

namespace Wytchwood
{
    public class Tag : MonoBehaviour
    {
    }
}
