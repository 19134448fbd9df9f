/*
 * Button subclass whose lifecycle and press overrides only call the base handlers, so it behaves
 * like MBButton.
 */
using Wytchwood;
using TMPro;
using DG.Tweening;
using UnityEngine;

public class MBButtonContainerSlot : MBButton
{
    public override void Awake()
    {
        base.Awake();
    }

    protected override void OnButtonExit()
    {
        base.OnButtonExit();
    }

    protected override void OnButtonUp()
    {
        base.OnButtonUp();
    }

    protected override void OnButtonDown()
    {
        base.OnButtonDown();
    }

    /// <summary>
    /// Builds a 0.2-second fade of the canvas group to half opacity; independent update keeps it
    /// running while time scale is zero.
    /// </summary>
    private Sequence Sequence_ButtonDown()
    {
        Sequence result = DOTween.Sequence().SetUpdate( isIndependentUpdate : true );

        result.Append( buttonCanvasGroup.DOFade( 0.5f, 0.2f ) );

        return result;
    }
}
