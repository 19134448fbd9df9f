// Stand-in for Soft Mask (SoftMasking): the marker component making a UI graphic follow its parent's soft mask.
using UnityEngine;

namespace SoftMasking
{
    public class SoftMaskable : MonoBehaviour
    {
    }
}
