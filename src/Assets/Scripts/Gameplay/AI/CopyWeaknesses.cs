/*
 * Declares an empty MonoBehaviour that adds no behaviour of its own when attached.
 */
using UnityEngine;

public class CopyWeaknesses : MonoBehaviour
{
}
