using UnityEngine;

/// <summary>
/// 17/11/23 Created.
/// 
/// There are a very small number of highlighted pickups that are disabled by default.
/// Want to highlight these only, and don't want to leave highlights turned on.
/// 
/// This allows me to override sidescroll mode and keep highlight.
/// It gets removed as other highlights should take priority.
/// </summary>
public class HighlightWhileDisabled : MonoBehaviour
{
}
