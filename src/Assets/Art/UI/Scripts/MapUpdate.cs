/*
 * Feeds this scene's map sprite to the shared UIMap once the engine reports ready, and clears the
 * map when this object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
    public class MapUpdate : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.Sprite MapSprite;

        IEnumerator Start()
        {
            // Start runs as a coroutine, polling about every hundredth of a second so
            // InitializeMap is never called before the engine is ready.
            while (!Engine.Instance.IsReady)
            {
                yield return new WaitForSeconds(0.01f);
            }
            UIMap.Instance.InitializeMap(MapSprite);
        }

        void OnDestroy()
        {
            UIMap.Instance.ClearMap();
        }
    }
}
