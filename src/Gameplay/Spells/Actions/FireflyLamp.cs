using UnityEngine;


namespace Wytchwood
{
    /// <summary>
    /// Declares no members; all behaviour comes from Spell.
    /// </summary>
    public class FireflyLamp: Spell
    { 
    }
}
