/*
 * Component whose Start and Update bodies are empty, so it adds no behaviour.
 */
using UnityEngine;
using Wytchwood;

public class SpineEventHandler : MonoBehaviour 
{
    void Start()
    {
    }
    void Update()
    {
    }
}
