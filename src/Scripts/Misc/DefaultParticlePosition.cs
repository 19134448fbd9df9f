/*
 * A MonoBehaviour whose Start and Update bodies are empty, so attaching it changes nothing.
 */
using UnityEngine;

/// <summary>
/// 28/09/23 Created.
/// </summary>
public class DefaultParticlePosition : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
