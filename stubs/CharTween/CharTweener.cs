// Stand-in for CharTween: per-character colours of a TextMeshPro text, set and tweened by character index.
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;

namespace CharTween
{
    public class CharTweener
    {
        private readonly TMP_Text text;
        private readonly List<Color> colors = new List<Color>();

        public CharTweener(TMP_Text text) => this.text = text;

        public int CharacterCount => text.ParsedText.Length;

        // A character keeps the text's colour until it is given its own.
        private List<Color> Colors(int index)
        {
            while (colors.Count <= index) colors.Add(text.color);
            return colors;
        }

        public Color GetColor(int index) => Colors(index)[index];

        /// <summary>
        /// This stub only records the colour in a list and leaves the displayed text unchanged.
        /// CharTween recolours the character's vertices in the text mesh.
        /// </summary>
        public void SetColor(int index, Color color) => Colors(index)[index] = color;

        public void SetAlpha(int index, float alpha)
        {
            Color c = GetColor(index);
            c.a = alpha;
            SetColor(index, c);
        }

        public TweenerCore<Color, Color, ColorOptions> DOColor(int index, Color endValue, float duration)
        {
            var t = DOTween.To(() => GetColor(index), x => SetColor(index, x), endValue, duration);
            t.target = this;
            return t;
        }

        public TweenerCore<float, float, FloatOptions> DOFade(int index, float endValue, float duration)
        {
            var t = DOTween.To(() => GetColor(index).a, x => SetAlpha(index, x), endValue, duration);
            t.target = this;
            return t;
        }
    }
}
