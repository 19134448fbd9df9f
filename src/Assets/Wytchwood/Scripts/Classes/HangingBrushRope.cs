 /*
  * Holds the parts HangingBrush drives for the rope: Quad is scaled and moved to span the anchors,
  * and the MeshRenderer's texture tiling follows the rope's length.
  */
 using DG.Tweening;
using MBEvents;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Wytchwood;
using Random = UnityEngine.Random;

namespace Wytchwood
{
    public class HangingBrushRope : MonoBehaviour
    {
        public Transform RopeStart;
        public Transform Quad;
        public MeshRenderer MeshRenderer;
    }
}
