/*
 * A singleton that holds shared rendering events for highlighting objects, toggling highlights and
 * refreshing post-processing; the lighting and storybook scripts here listen to them or run them.
 */
using MBEvents;
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood {
public class RenderEvents : MonoBehaviourSingleton<RenderEvents>
{
    public MBEvent<GameObject> SendHighlightedObject { get; } = new MBEvent<GameObject>();
    public MBEvent<List<GameObject>> SendHighlightedObjects { get; } = new MBEvent<List<GameObject>>();
    public MBEvent SetPostProcessing { get; } = new MBEvent();
    public MBEvent DisableHighlights { get; } = new MBEvent();
    public MBEvent EnableHighlights { get; } = new MBEvent();
}
}
