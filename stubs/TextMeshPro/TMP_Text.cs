// Stand-in for TextMeshPro (TMPro): text graphics and sprite assets, their settings held as plain values.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Italic = 2,
        Strikethrough = 64
    }

    public class TMP_SpriteAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex tags = new Regex("<[^>]*>");

        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public TMP_SpriteAsset spriteAsset { get; set; }

        internal CharTween.CharTweener charTweener;

        public float alpha
        {
            get => color.a;
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        // The characters shown: the text without its rich-text tags (a <sprite> tag counts as one character).
        internal string ParsedText => tags.Replace(Regex.Replace(text ?? "", "<sprite[^>]*>", "\u25A1"), "");

        // No mesh here: the text is re-read whenever it is asked for, so there is nothing to rebuild.
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        /// <summary>
        /// This does nothing here; in Unity's Graphic it marks layout, vertices and material dirty
        /// for rebuild.
        /// </summary>
        public void SetAllDirty() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextCharTweenExtensions
    {
        public static CharTween.CharTweener GetCharTweener(this TMP_Text text)
            => text.charTweener ??= new CharTween.CharTweener(text);
    }
}
