/*
 * Logs the object's name and world position once, at start.
 */
using UnityEngine;

public class UIPosDebug : MonoBehaviour
{
    private void Start()
    {
        Debug.Log("[ " + base.name + "] transform.position: " + base.transform.position);
    }
}
