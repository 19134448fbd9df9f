/*
 * Empty Tag subclass that adds nothing, so only its type sets it apart.
 */
using UnityEngine;

namespace Wytchwood
{
    public class MeadBarrelTag : Tag
    {
    }
}
