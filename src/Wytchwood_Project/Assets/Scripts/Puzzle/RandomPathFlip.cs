/*
 * On Awake, with probability ChanceToFlip, mirrors every BezierCurve on this object or its
 * children by negating its local X scale; either all of them flip or none do.
 */
namespace Wytchwood;

using UnityEngine;
using MBEvents;
using DG.Tweening;
using BezierTool;

public class RandomPathFlip : MonoBehaviour
{
    [Range(0f, 1f)]
    public float ChanceToFlip = 0.5f;

    void Awake()
    {
        BezierCurve[] curves = GetComponentsInChildren<BezierCurve>();

        if (Random.value < ChanceToFlip)
        {
            foreach (var curve in curves)
            {
                curve.transform.localScale = new Vector3(-curve.transform.localScale.x, curve.transform.localScale.y, curve.transform.localScale.z);
            }
        }
    }
}
