using TMPro;
using UnityEngine;

namespace Wytchwood
{
	// The label beside an input prompt ("Select", "Track"...): set by key (localised, category "UI") or back to its scene text.
	public class InputPromptText : MonoBehaviour
	{
		public TextMeshProUGUI promptText;

		string defaultText;

		/// <summary>
		/// Records the scene text before any SetPromptText call, so SetDefaultPromptText can
		/// restore it.
		/// </summary>
		void Awake()
		{
			if (promptText == null) promptText = GetComponentInChildren<TextMeshProUGUI>();
			defaultText = promptText != null ? promptText.text : "";
		}

		public void SetPromptText(string key)
		{
			promptText.text = WytchLocalize.TranslateAndAddToTerms(key, "UI", null);
		}

		public void SetDefaultPromptText()
		{
			promptText.text = defaultText;
		}
	}
}
