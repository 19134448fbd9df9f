using UnityEngine;

namespace Wytchwood
{
    // Per-scene map data under the GameDataInitializer: a scene may show another scene's map, placed at a normalised position.
    public class MapInformation : MonoBehaviour
    {
        public string SceneToReferenceMapData;
        /// <summary>
        /// Fractions of the map image's width and height, not pixels.
        /// </summary>
        public float referenceMapPositionX;
        public float referenceMapPositionY;
    }
}
