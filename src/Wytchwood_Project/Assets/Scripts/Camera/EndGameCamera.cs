/*
 * Runs the closing camera pull-back. StartEndSequence stops music, stalls the player for ten
 * seconds, hides the in-game UI and tweens TargetPosition back along local Z, and Update copies
 * TargetPosition into the local position each frame. Demo builds pull back 25 units over 10
 * seconds and then fade straight to the main menu. Full builds pull back 10 units over 8 seconds
 * and start a 5-second fade after 7 seconds. GoToMainMenu ends the game, quits to the menu and
 * removes this component.
 */
namespace Wytchwood;

using UnityEngine;
using MBEvents;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Rewired;
using Newtonsoft.Json;

public class EndGameCamera : MonoBehaviour
{
    // Values
    Vector3 TargetPosition = Vector3.zero;
    Vector3 startCamPos;

    // Gettters & Setters
    public static EndGameCamera Instance { get; private set; }



    void Awake()
    {
        if (Instance == null)
            Instance = this;



        // Start values
        startCamPos = transform.localPosition;

    }

    public void StartEndSequence()
    {
        WytchAudio.Instance.StopMusic();

        if (WytchBuildSettings.Instance.DemoMode)
        {
            WytchAudio.PostEvent("Play_tut_stinger_sequence", gameObject);


        }
        Player.Instance.Character.StallMovementUntil = Time.time + 10f;
        UIManager.Instance.IngameCanvasGroup.alpha = 0f;

        float distZ = 25f;
        float timeToDolly = 10;

        if (WytchBuildSettings.Instance.DemoMode == false)
        {
            distZ = 10f;
            timeToDolly = 8;
        }

        Vector3 endPos = new Vector3(0, 0, -distZ);


        // Unscaled time keeps the pull-back moving even when the time scale is zero.
        DOTween.To(() => TargetPosition, x => TargetPosition = x, endPos, timeToDolly).SetEase(Ease.InSine).SetUpdate(true).OnComplete(() =>
        {
            EndDemo();
        });

        if (WytchBuildSettings.Instance.DemoMode == false)
        {
            Invoke(nameof(EndGame), 7f);
        }

    }

    void Update()
    {
        // This runs every frame, so the camera is held at local zero until the sequence starts.
        transform.localPosition = TargetPosition;
    }

    // Timing
    void EndGame()
    {
        UIManager.Instance.LoadingScreen.FadeInLoadingScreen(GoToMainMenu, 5f);
    }

    void EndDemo()
    {
        if (WytchBuildSettings.Instance.DemoMode == false)
        {
            return;
        }

        UIManager.Instance.LoadingScreen.FadeInLoadingScreen(GoToMainMenu, 0);
    }

    void GoToMainMenu()
    {
        Engine.Instance.EndedGame = true;
        GameEngine.Instance.PlayerEngaged = false;
        transform.localPosition = startCamPos;
        Engine.Instance.QuitToMainMenu();
        Destroy(this);
    }

}
