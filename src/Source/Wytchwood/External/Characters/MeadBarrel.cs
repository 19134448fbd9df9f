/*
 * Character subclass that adds no behaviour of its own.
 */
using UnityEngine;

namespace Wytchwood
{
    public class MeadBarrel : Character
    {
    }
}
