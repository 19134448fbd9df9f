/*
 * Points a TextMeshPro label's sprite asset at the glyph set for a controller type, so its inline
 * sprite tags redraw with that controller's buttons.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Wytchwood
{
	public class InputPrompt_ConsoleText : MonoBehaviour
	{

		public TextMeshProUGUI tmpText;

		public void UpdateInputPrompt(int controllerType)
		{
			// Falls back to a component on the same object; the error is logged only while the
			// object is active, so inactive prompts return quietly.
			if (tmpText == null)
			{
				tmpText = GetComponent<TextMeshProUGUI>();

				if (tmpText == null)
				{
					if (gameObject.activeInHierarchy)
					{
						Debug.LogError("InputPrompt has no TextMeshPro", gameObject);
					}
					
					return;
				}
			}

			TMP_SpriteAsset asset = null;	

				InputPromptTextMeshSet set = MBEvents.MonoBehaviourSingleton<UIManager>.Instance.Prompts;	

			switch (controllerType)
			{
				case 0:
					//xbox
					asset = set.xboxone;
					break;
				case 1:
					asset = set.xbox360;
					break;
				case 2:
					//ps4
					asset = set.ps4;
					break;
				case 3:
					//switch
					asset = set.nintendoSwitch;
					break;
				case 4:
					//keyboard
					asset = set.pc;
					break;
				default:
					asset = set.xboxone;
					break;
			}

			// Marking the label dirty and forcing a mesh rebuild makes the new glyphs appear at
			// once, not on a later layout pass.
			tmpText.spriteAsset = asset;
			tmpText.SetAllDirty();
			tmpText.ForceMeshUpdate(true);
		}	

	}
}
