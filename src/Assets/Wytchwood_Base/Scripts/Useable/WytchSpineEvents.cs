/*
 * Subscribes to the Spine animation state on this object, and for any event whose data name is
 * "wwise_event" it posts the event's string payload as an audio event from this GameObject.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Wytchwood {
[RequireComponent(typeof(SpineAnimation))]
public class WytchSpineEvents : MonoBehaviour
{
    SkeletonAnimation SkeletonAnimation;
    void Awake()
    {
        SkeletonAnimation = GetComponent<SkeletonAnimation>();
        SkeletonAnimation.state.Event += HandleSpineEvent;
    }

    private void HandleSpineEvent( TrackEntry entry, Spine.Event e )
    {
        if ( e.Data.name == "wwise_event" )
            WytchAudio.PostEvent( e.String, gameObject );
    }
}
}
