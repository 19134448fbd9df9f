/*
 * On start, adds a SoftMaskable component to this object's child, but only when there is exactly
 * one child.
 */
using SoftMasking;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Wytchwood;

public class CreateMask : MonoBehaviour
{

  void Start()
  {
    if(transform.childCount == 1)
    {
      transform.GetChild(0).gameObject.AddComponent<SoftMaskable>();
    }
  }
}
