/*
 * Keeps the first enabled instance as a global wind source and caches its wind texture's red
 * channel as floats. GetWindForce scrolls the world position by scaled time, truncates it to a
 * texel, wraps it onto the texture and returns the sample, remapped to the range -1 to 1, as a
 * force along the x axis only.
 */
using UnityEngine;

namespace Wytchwood {
public class WeatherManager : MonoBehaviour
{
    public static WeatherManager Instance;

    public Texture2D WindMap;

    float[] mapValues;

    private void OnEnable()
    {
        // Only the first enabled instance claims Instance and fills the cache.
        if(Instance == null)
        {
            Instance = this;
            if (WindMap != null)
            {
                Color[] values = WindMap.GetPixels();
                mapValues = new float[values.Length];
                for(int i = 0; i < values.Length; ++i)
                {
                    mapValues[i] = values[i].r;
                }
            }
            else
            {
                // A single zero entry makes SampleMap return -1 when there is no texture.
                mapValues = new float[1];
            }
        }
    }

    float SampleMap(int x, int y)
    {
        if (WindMap == null)
            return (mapValues[0] * 2f) - 1.0f;
        // Negative coordinates wrap onto the texture, e.g. width 64 and x = -10 gives 54.
        while (x < 0)
            x += WindMap.width;
        while (y < 0)
            y += WindMap.height;
        x %= WindMap.width;
        y %= WindMap.height;
        // Red 0.75 maps to 0.5, and red 0 maps to -1.
        return (mapValues[y * WindMap.width + x] * 2f) - 1.0f;
    }

    float coordScale = 1;
    float timeScale = 1;

    public Vector3 GetWindForce(Vector3 worldPos)
    {
        float time = Time.time * timeScale;
        int x = (int)(worldPos.x * coordScale + time);
        int y = (int)(worldPos.y * coordScale + time);
        return new Vector3( SampleMap( x, y ), 0, 0 );
    }
}
}
