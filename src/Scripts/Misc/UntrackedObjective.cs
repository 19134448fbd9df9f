using UnityEngine;

/// <summary>
/// 02/04/24 Created.
/// 
/// An objective that doesn't add locations to the nav arrow.
/// </summary>
public class UntrackedObjective : MonoBehaviour
{
}
