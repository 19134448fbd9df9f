namespace Wytchwood;

using UnityEngine;
using MBEvents;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.Video;

[ExecuteInEditMode]
public class PreviewCamera : MonoBehaviour
{
}
