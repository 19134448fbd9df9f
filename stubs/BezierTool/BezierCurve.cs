// Stand-in for BezierTool (BezierTool): the curve component placed in a scene (its points are its children).
using UnityEngine;

namespace BezierTool
{
    public class BezierCurve : MonoBehaviour
    {
    }
}
