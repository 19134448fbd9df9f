/*
 * Tints a child sprite green while it is highlighted and restores its starting color afterwards.
 */
using UnityEngine;

public class FishTarget : MonoBehaviour
{
    public float CatchRange = 2f;
    Color originalColor;

    SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        // Cached in Start, so Highlight(false) called before Start has nothing to restore.
        originalColor = spriteRenderer.color;
    }

    public void Highlight(bool status)
    {
        if(status)
            spriteRenderer.color = Color.green;
        else
            spriteRenderer.color = originalColor;
    }
}
