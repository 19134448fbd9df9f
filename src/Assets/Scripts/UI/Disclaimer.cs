/*
 * Plays a timed disclaimer. After startPause, each message section fades in one after another,
 * then all sections fade out together. The next scene loads when the sequence completes.
 */
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class Disclaimer : MonoBehaviour
{
    public float startPause = 1f;
    public float inbetweenPause = 0.5f;
    public float fadeInTime = 0.5f;
    public float waitBeforeFadeOutTime = 0.5f;
    public float fadeOutTime = 0.5f;
    public string mainMenuScene;

    public List<CanvasGroup> messageSections;

    private void Awake()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(startPause);
        foreach(CanvasGroup cg in messageSections)
        {
            // Sections start hidden, so nothing shows during the start pause.
            cg.alpha = 0;
            var tween = cg.DOFade(1, fadeInTime);
            sequence.Append(tween);
            sequence.AppendInterval(inbetweenPause);
        }
        sequence.AppendInterval(waitBeforeFadeOutTime);
        // Join attaches to the last appended item, so the fades below run alongside this interval.
        // With the defaults and two sections, the total is 1 + 2×(0.5+0.5) + 0.5 + 0.5 + 0.5 = 4.5
        // seconds.
        sequence.AppendInterval(fadeOutTime);
        foreach (CanvasGroup cg in messageSections)
        {
            var tween = cg.DOFade(0, fadeOutTime);
            sequence.Join(tween);
        }
        sequence.AppendInterval(waitBeforeFadeOutTime);
        sequence.Play().OnComplete(() => LoadNextScene());
    }

    public void LoadNextScene()
    {
        SceneManager.LoadScene(mainMenuScene);
    }

}
