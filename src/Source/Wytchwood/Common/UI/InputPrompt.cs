/*
 * Shows a controller button glyph on an Image for the current controller type. An override whose
 * Set matches the type wins; otherwise the sprite at PromptIndex comes from the matching list in
 * UIManager's shared InputPromptTextMeshSet. OnEnable refreshes the glyph from PlayerInput, and
 * UpdateInputPrompt can be called again when the controller changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Wytchwood
{
	[System.Serializable]
	public class InputPromptOverride
	{
		public InputPromptSet Set;
		public Sprite Sprite;
	}

	public class InputPrompt : MonoBehaviour
	{
		public Image promptImage;

		public int PromptIndex;
		public List<InputPromptOverride> Overrides;

		// --------------------------
		// Mono
		// --------------------------
		void OnEnable()
		{
			UpdateInputPrompt(PlayerInput.CurrentControllerPromptIndex);
		}

		public void UpdateInputPrompt(int controllerType)
		{
			if (Overrides != null)
			{
				//fail safe to make it not crash
				foreach (InputPromptOverride promptoverride in Overrides)
				{
					
					// The enum is compared as an int, so Set's numbering has to match the
					// controller indexes used in the switch below.
					if ((int)promptoverride.Set == controllerType)
					{
						promptImage.sprite = promptoverride.Sprite;
						return;
					}

				}
			}

			InputPromptTextMeshSet set = MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Prompts;	

			List<Sprite> spriteList = set.xboxone_sprites;

			switch (controllerType)
			{
				case 0:
					spriteList = set.xboxone_sprites;
					break;
				case 1:
					spriteList = set.xbox360_sprites;
					break;
				case 2:
					spriteList = set.ps4_sprites;
					break;
				case 3:
					spriteList = set.nintendoSwitch_sprites;
					break;
				case 4:
					spriteList = set.pc_sprites;
					break;
				default:
					spriteList = set.xboxone_sprites;
					break;
			}	

			promptImage.sprite = spriteList[PromptIndex];
		}
	}
}
