/*
 * Storybook asset made of ordered pages, each holding an image and its paragraphs of text, plus a
 * separate list of WytchEvents.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wytchwood
{
	[CreateAssetMenu(menuName = "Wytchwood/Storybook")]
	public class WytchStorybook : ScriptableObject
	{
		public List<StorybookPages> Pages;
		public List<WytchEvent> DoEventsAfter;
	}

	[System.Serializable]
	public class StorybookPages
	{
		public Sprite image;
		public List<StorybookParagraph> paragraphs;
	}

	[System.Serializable]
	public class StorybookParagraph
	{
		[TextArea(3, 12)]
		public string Text;
	}
}
