using MBEvents;
using UnityEngine;

// Renders the ground around an object (the player, or the fishing bait's eye): keeps over it on the ground plane.
public class GroundRenderer : MonoBehaviourSingleton<GroundRenderer>
{
    private GameObject followObject;

    public void SetFollowObject(GameObject obj)
    {
        followObject = obj;
    }

    private void LateUpdate()
    {
        if (followObject != null)
        {
            Vector3 p = followObject.transform.position;
            transform.position = new Vector3(p.x, transform.position.y, p.z);
        }
    }
}
