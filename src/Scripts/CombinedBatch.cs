using UnityEngine;
using Wytchwood;

/// <summary>
/// 05/02/24 Created.
/// 
/// Special flag for marking and managing an object that has batched mesh objects.
/// </summary>
public class CombinedBatch : MonoBehaviour
{
}
