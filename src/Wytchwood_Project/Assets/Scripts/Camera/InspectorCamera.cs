/*
 * Pans an inspection camera in the XZ plane at ten units per second, using the base class's
 * deltaTime, and keeps working while the game is paused. Each Move call computes one frame's step
 * and applies it only if the new position stays strictly within maxDistanceX or maxDistanceZ of
 * where the camera stood in Awake; otherwise the camera holds still that frame.
 */
namespace Wytchwood;

using UnityEngine;
using MBEvents;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Rewired;

public class InspectorCamera : TimeScaleIndependentUpdate
{
    // Settings
    public float maxDistanceX = 5f;
    public float maxDistanceZ = 4f;

    // Values
    Vector3 startPosition = Vector3.zero;
    float cameraSpeed = 10f;
    Vector3 targetPosition = Vector3.zero;


    protected override void Awake()
    {
        base.Awake();

        pauseWhenGameIsPaused = false;
        startPosition = transform.position;
    }


    protected override void Update()
    {
        base.Update();

    }

    public void MoveUp()
    {
        targetPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z + cameraSpeed * deltaTime);
        // For example, with start z 0 and a limit of 4, a step to z 4.05 fails this test, so the
        // camera can stop slightly short of the limit.
        if (Mathf.Abs(startPosition.z - targetPosition.z) < maxDistanceZ)
        {
            transform.position = targetPosition;
        }
    }

    public void MoveDown()
    {
        targetPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z - cameraSpeed * deltaTime);
        if (Mathf.Abs(startPosition.z - targetPosition.z) < maxDistanceZ)
        {
            transform.position = targetPosition;
        }
    }

    public void MoveLeft()
    {
        targetPosition = new Vector3(transform.position.x - cameraSpeed * deltaTime, transform.position.y, transform.position.z);
        if (Mathf.Abs(startPosition.x - targetPosition.x) < maxDistanceX)
        {
            transform.position = targetPosition;
        }
    }

    public void MoveRight()
    {
        targetPosition = new Vector3(transform.position.x + cameraSpeed * deltaTime, transform.position.y, transform.position.z);
        if (Mathf.Abs(startPosition.x - targetPosition.x) < maxDistanceX)
        {
            transform.position = targetPosition;
        }
    }
}
