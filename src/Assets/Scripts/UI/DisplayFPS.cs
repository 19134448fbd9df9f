/*
 * Shows the current frame rate, computed from unscaled frame time, in a Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayFPS : MonoBehaviour
{
    public Text display_Text;

    public void Update()
    {
        float fps = 1.0f / Time.unscaledDeltaTime;
        display_Text.text = ((int)fps).ToString() + " FPS";
    }

}
