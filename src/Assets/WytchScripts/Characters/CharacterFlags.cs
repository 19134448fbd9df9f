using MBEvents;
using UnityEngine;

namespace Wytchwood {
    public static class CharacterFlagE
    {
        //unfortunately, there is no real way to enforce this, but safety first
        /// <summary>
        /// Using this instead of GameObject.AddComponent<T>() will call a static global event
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="gameObject"></param>
        /// <returns></returns>
        public static T AddComponentWithEvent<T>(this GameObject gameObject) where T : CharacterFlag
        {
            T flag = gameObject.AddComponent<T>();
            if(flag != null)
            {
                CharacterFlag.Event_AddCharacterFlag.Run(flag);
            }
            return flag;
        }
    }
}
