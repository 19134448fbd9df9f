 /*
  * Passes trigger enter and exit events from this collider to the HangingBrush on this object or a
  * parent, which is found once in Awake, so touches here count as touches on the brush.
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
    public class HangingBrushCollider : MonoBehaviour
    {
        private HangingBrush brush;

        private void Awake()
        {
            brush = GetComponentInParent<HangingBrush>();
        }

        private void OnTriggerEnter(Collider other)
        {
            brush.OnTriggerEnter(other);
        
        }

        private void OnTriggerExit(Collider other)
        {
            brush.OnTriggerExit(other);
        }
    }
}
