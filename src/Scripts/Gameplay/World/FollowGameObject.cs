/*
 * Copies a target's world position onto this object every frame, looking the target up by tag when
 * none is assigned.
 */
using UnityEngine;

public class FollowGameObject : MonoBehaviour
{
    public GameObject ToFollow;
    public string Tag;

    void Update()
    {
        if (ToFollow == null && !string.IsNullOrEmpty(Tag))
        {
            // Repeats each frame while no object with the tag exists; once found, the target is
            // kept even if the tag later changes.
            ToFollow = GameObject.FindGameObjectWithTag(Tag);
        }

        if (ToFollow != null)
        {
            // Only position is copied; rotation and scale are left alone.
            transform.position = ToFollow.transform.position;
        }
    }
}
