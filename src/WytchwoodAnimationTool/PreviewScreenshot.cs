/*
 * Declares a MonoBehaviour with empty Start and Update methods.
 */
using UnityEngine;

public class PreviewScreenshot : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
