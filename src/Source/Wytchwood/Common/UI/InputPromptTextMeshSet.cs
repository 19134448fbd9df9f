/*
 * Holds one TextMeshPro sprite asset and one sprite list per controller family; InputPrompt reads
 * the lists for Images, and InputPrompt_ConsoleText reads the assets for inline text glyphs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Wytchwood
{
	[System.Serializable]
	public class InputPromptTextMeshSet
	{
		public TMP_SpriteAsset xboxone;
		public List<Sprite> xboxone_sprites;

		public TMP_SpriteAsset xbox360;
		public List<Sprite> xbox360_sprites;

		public TMP_SpriteAsset ps4;
		public List<Sprite> ps4_sprites;

		public TMP_SpriteAsset nintendoSwitch;
		public List<Sprite> nintendoSwitch_sprites;

		public TMP_SpriteAsset pc;
		public List<Sprite> pc_sprites;
	}
}
