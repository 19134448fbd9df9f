/*
 * Empty component, flagged to execute in edit mode.
 */
namespace Wytchwood;

using UnityEngine;
using MBEvents;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Rewired;

[ExecuteInEditMode]
public class PreviewCamera : MonoBehaviour
{
}
