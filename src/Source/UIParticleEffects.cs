/*
 * A singleton that plays UI particle systems by string key, looked up in a serializable
 * dictionary. On Awake it points the Canvas on its own object at the engine's UI camera.
 * PlayEffect starts the matching system and returns false when no entry has that key.
 */
using System;
using UnityEngine;
using MBEvents;
using RotaryHeart.Lib.SerializableDictionary;

namespace Wytchwood
{
    [Serializable]
    public class ParticleSystemDictionary : SerializableDictionaryBase<string, ParticleSystem>
    {

    }

    public class UIParticleEffects : MonoBehaviourSingleton<UIParticleEffects>
    {
        public ParticleSystemDictionary ParticleEffectDictionary = new ParticleSystemDictionary();

        protected override void Awake()
        {
            // Run awake from MonoBehaviourSingleton.cs
            base.Awake();

            GetComponent<Canvas>().worldCamera = Engine.Instance.UICamera;
        }

        public bool PlayEffect(string key)
        {
            if(ParticleEffectDictionary.TryGetValue(key, out ParticleSystem system))
            {
                system.Play();
                return true;
            }

            return false;
        }
    }
}
