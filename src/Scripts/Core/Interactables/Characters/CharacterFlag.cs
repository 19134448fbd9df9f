/*
 * Base component for marker flags on characters; when any flag is destroyed it raises the shared
 * static destroy event, passing itself.
 */
using UnityEngine;

namespace Wytchwood
{
    public class CharacterFlag : MonoBehaviour
    {
        public static MBEvents.MBEvent<CharacterFlag> Event_AddCharacterFlag { get; } = new MBEvents.MBEvent<CharacterFlag>();
        public static MBEvents.MBEvent<CharacterFlag> Event_DestroyCharacterFlag { get; } = new MBEvents.MBEvent<CharacterFlag>();

        public void OnDestroy()
        {
            Event_DestroyCharacterFlag.Run(this);
        }
    }
}
