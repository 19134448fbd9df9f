/*
 * Sets the map camera to a square 1:1 aspect and switches it off on Awake, so it does not render
 * by itself.
 */
namespace Wytchwood;

using UnityEngine;
using MBEvents;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Rewired;

public class MapCamera : MonoBehaviour
{

    //Values
    public Camera cameraComponent;

    // Functions

    void Awake()
    {
        cameraComponent.aspect = 1;
        cameraComponent.enabled = false;
    }
}
