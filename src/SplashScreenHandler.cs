/*
 * Plays the start-up sequence and then moves on to the first game scene. A coroutine fades a logo
 * in and out and plays a splash movie. On first play it also plays an intro movie. It then
 * restores the background and initializes services. It loads the campaign map on first play, or
 * the endless main menu otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenHandler : MonoBehaviour
{
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // The coroutine runs up to its first wait before the analytics log and the daily reset
        // check below.
        StartCoroutine(startSplash());
        AnalyticsManager.Instance.LogFTUEGeneric("First Open");

        DailyManager.Instance.CheckDailyResets();
    }

    IEnumerator startSplash()
    {
        GameObject bg = gameObject.transform.Find("Background").gameObject;
        GameObject version = gameObject.transform.Find("Version").gameObject;
        GameObject gaming = gameObject.transform.Find("Gaming").gameObject;

        yield return new WaitForSeconds(0.1f);
        LeanTween.alpha(gaming.GetComponent<RectTransform>(), 1.0f, 0.2f);
        // The background fades to transparent while the logo fades in.
        LeanTween.alpha(bg.GetComponent<RectTransform>(), 0, 0.1f);

        yield return new WaitForSeconds(0.8f);
        LeanTween.alpha(gaming.GetComponent<RectTransform>(), 0, 0.2f);
        LeanTween.alpha(bg.GetComponent<RectTransform>(), 0, 0.2f);
        yield return new WaitForSeconds(0.2f);
        // Handheld.PlayFullScreenMovie shows the movie over the game. Any input cancels it, and
        // the video is scaled to fill the screen.
        Handheld.PlayFullScreenMovie("splash_video.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);

        // Four end-of-frame waits let several frames pass after the movie before going on.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // FirstPlay is checked again at the end to choose the scene, so both checks need to agree.
        if (SaveManager.Instance.FirstPlay())
        {
            yield return new WaitForSeconds(0.1f);
            Handheld.PlayFullScreenMovie("splash_intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.1f);
        LeanTween.alpha(bg.GetComponent<RectTransform>(), 1, 0.1f);
        // Sets the version text to a fixed purple over 0.1 s as the background returns.
        LeanTween.textColor(version.GetComponent<RectTransform>(), new Color(98f / 255f, 45f / 255f, 177f / 255f), 0.1f);

        yield return new WaitForSeconds(0.1f);

        // Services are initialized before either transition loads a new scene.
        Camera.main.gameObject.GetComponent<UISceneHandler>().InitializeServices();
        yield return new WaitForSeconds(0.1f);

        if (SaveManager.Instance.FirstPlay())
        {
            DoStoryTransition();    
        }
        else
        {
            DoMenuTransition();
        }
    }

    /// <summary>
    /// Both transitions set GameManager's mode before loading, so the next scene reads the matching
    /// mode.
    /// </summary>
    public void DoMenuTransition()
    {
        GameManager.Instance.Mode = GameMode.ENDLESS;
        Camera.main.GetComponent<UISceneHandler>().LoadNewSceneWithTransition("MainMenu");
    }
    public void DoStoryTransition()
    {
        GameManager.Instance.Mode = GameMode.CAMPAIGN;
        Camera.main.GetComponent<UISceneHandler>().LoadNewSceneWithTransition("MapScreen");
    }

}
