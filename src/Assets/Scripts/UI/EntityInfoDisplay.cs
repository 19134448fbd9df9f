/*
 * Shows a panel with an entity's localized name, lore and map icon, sliding and fading it in each
 * time DisplayValues is called. Awake records the container's resting position and hides
 * everything. Each call kills the running show tweens, offsets the panel 10 units along
 * fadeInPositionDirection, then tweens it back while fading to full alpha.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wytchwood;

public class EntityInfoDisplay : MonoBehaviour
{
    public RectTransform container;

    public TextMeshProUGUI entityName;
    public TextMeshProUGUI description;

    public Image entityIcon;

    Tween displayTween;
    Tween hideTween;
    Tween fadeInTween;
    Tween fadeOutTween;

    public float showTime = 0.5f;

    Vector3 startPosition;

    public Vector2 fadeInPositionDirection;

    public void Awake()
    {
        // This is the resting position every show tween returns to. It must be read before any
        // offset is applied.
        startPosition = container.anchoredPosition;
        ResetValues();
    }

    public void DisplayValues(Entity targetEntity)
    {
        container.gameObject.SetActive(true);
        entityIcon.gameObject.SetActive(true);

        displayTween.Kill();
        fadeInTween.Kill();

        container.GetComponent<CanvasGroup>().alpha = 0;
        // The offset is added to the current position, not the resting one. A direction of (0,3)
        // normalizes to (0,1), moving the panel 10 units up.
        container.anchoredPosition = container.anchoredPosition + (fadeInPositionDirection.normalized * 10);

        // SetUpdate(true) runs these tweens on unscaled time, so they still animate when the time
        // scale is zero.
        displayTween = container.DOAnchorPos(startPosition, showTime).SetUpdate(true);
        fadeInTween = container.GetComponent<CanvasGroup>().DOFade(1, showTime).SetUpdate(true);

        // When NoInspecting is true, the name and lore keep whatever text they already held.
        if(targetEntity.NoInspecting == false)
        {
            if(entityName)
            {
                entityName.text = targetEntity.GetDisplayNameLocalized();
            }
            else
            {
                entityName.text = "";
            }
            if (description)
            {
                description.text = targetEntity.GetLoreLocalized();
            }
        }

        if(entityIcon)
        {
            //show map icon.
            var mapIcon = targetEntity.GetComponent<MapIconHandler>();
            // Without a MapIconHandler, the previous sprite stays shown.
            if (mapIcon)
            {
                if(mapIcon.icon)
                {
                    //We found an icon.
                    entityIcon.sprite = mapIcon.icon;
                }
                else
                {
                    //We didnt find an icon.
                    entityIcon.gameObject.SetActive(false);
                }
            }
        }

        try
        {
          // Rebuilds the layout now so the container fits the new text this frame. Any failure is
          // logged rather than thrown.
          LayoutRebuilder.ForceRebuildLayoutImmediate(container);
        }
        catch (System.Exception e)
        {
          Debug.LogException(e);
        }
    }

    public void ResetValues()
    {
        entityName.text = "";
        description.text = "";
        entityIcon.sprite = null;
        entityIcon.gameObject.SetActive(false);
        container.gameObject.SetActive(false);
    }
}
