using UnityEngine;

namespace Wytchwood
{
    // The player's lamp (a child of the player): lit or put out by a light item; the player's lamp events fade its light.
    public class PlayerLightController : MonoBehaviour
    {
        public bool LightActive;

        public void ToggleLight(LightItem item)
        {
            LightActive = !LightActive;
            Light lamp = GetComponentInChildren<Light>();
            if (LightActive && item != null && lamp != null)
            {
                lamp.color = item.lightColor;
            }
            if (LightActive)
            {
                Player.Instance.Event_OnEnableLamp.Run();
            }
            else
            {
                Player.Instance.Event_OnDisableLamp.Run();
            }
        }

        // The lamp item is gone: the light goes out.
        public void ResetLight()
        {
            if (LightActive)
            {
                LightActive = false;
                Player.Instance.Event_OnDisableLamp.Run();
            }
        }
    }
}
