/*
 * Useable that toggles the player's light. The prompt shows "Light" or "Extinguish" depending on
 * the light controller's current state, and use is refused while the player's FreezeLight is set.
 */
using UnityEngine;

namespace Wytchwood
{
    public class LightItem : Useable
    {
        private bool lightActive;

        public Color lightColor;

        public override string GetActionPromptTextLocalized()
        {
            if (!Player.Instance.lightController.LightActive)
            {
                useDisplayText = WytchLocalize.TranslateAndAddToTerms("Light", "Useable");
            }
            else
            {
                useDisplayText = WytchLocalize.TranslateAndAddToTerms("Extinguish", "Useable");
            }
            // Returns the translated label, which also stays cached in useDisplayText.
            return useDisplayText;
        }

        public override bool CheckCondition()
        {
            return base.CheckCondition() && (!Player.Instance.FreezeLight);
        }

        public override void Use()
        {
            Player.Instance.lightController.ToggleLight(this);
            // Refreshes the action view so the prompt switches between Light and Extinguish right
            // after toggling.
            ItemBar.Instance.indicator.RefreshActionView();
        }
    }
}
