/*
 * Empty class with no members, so it holds no state or behaviour.
 */
using UnityEngine;
using Wytchwood;

public class PS4Trophies
{
}
