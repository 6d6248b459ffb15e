/*
 * Drives a roulette button that unlocks a spin when the player watches a rewarded video. The
 * button has two states: active, where it is clickable and shows a notification icon, and waiting,
 * where it is disabled and shows a countdown label. Start picks the state from DailyManager's
 * remaining time. A timer coroutine then counts the label down each second, and Update polls every
 * 600 frames to check ad readiness or a new wait. DoActivateRoulette plays the ad while _hasNotif
 * is set and otherwise shows a popup. adWatchSuccess records the spin and returns the button to
 * waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;

public class AdRoulette : MonoBehaviour 
{
    /// <summary>
    /// Frames left until Update's next poll. The first check comes after 120 frames and later ones
    /// every 600.
    /// </summary>
    private int _counter = 120;

    private bool _isWaiting;
    /// <summary>
    /// True only while the button is active, meaning a video was ready and at least one spin
    /// remained. DoActivateRoulette reads it to choose between playing the ad and showing a popup.
    /// </summary>
    private bool _hasNotif;
    private TimeSpan _localTime;

    /// <summary>
    /// Static, so every instance shares it. Once any instance earns a spin, Update moves each
    /// instance whose countdown has not run into the waiting state.
    /// </summary>
    private static bool DidSpin = false;
    private bool _didRunTimer;

    void Start () 
    {
        _hasNotif = false;
        _localTime = DailyManager.Instance.RouletteTimeLeft();
        // The label is the active text, a newline and the spins left out of three, for example
        // ending in "2/3" when CurrentRoulette is 2.
        this.gameObject.GetComponentInChildren<Text>().text 
            = LocalizableText.getLocalTextAt("roulette_active") + "\n" + DailyManager.Instance.CurrentRoulette + "/3";
        // Starts in waiting when a countdown remains. Otherwise it keeps the active label until
        // Update's first poll.
        if (DailyManager.Instance.RouletteTimeLeft().Ticks > 0)
        {
            setWaitingState();
        }

        DidSpin = false;
        _didRunTimer = false;
    }

    /// <summary>
    /// Subtracts one second from _localTime per real second and redraws the label as H:MM:SS, so
    /// 1:05:09 becomes 1:05:08. When the time reaches zero the loop just ends, and Update's next
    /// poll finds no time left and restores the active state.
    /// </summary>
    IEnumerator timer()
    {
        _didRunTimer = true;
        while (_localTime.Ticks > 0)
        {
            // Hours, minutes and seconds are all zero while ticks stay positive only when under
            // one whole second, or a whole number of days, remains. The state turns active here
            // only if DailyManager also reports no time left.
            if (_localTime.Hours <= 0 && _localTime.Minutes <= 0 && _localTime.Seconds <= 0)
            {
                if (DailyManager.Instance.RouletteTimeLeft().Ticks == 0)
                {
                    checkVideoAvailable();
                    setActiveState();
                    break;
                }
            }

            _localTime = _localTime.Add(new TimeSpan(0,0,-1));
            string time
                = _localTime.Hours + ":" + _localTime.Minutes.ToString ("D2") + ":" + _localTime.Seconds.ToString ("D2");
            gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("roulette_waiting") + "\n" + time;
            yield return new WaitForSeconds(1.0f);
        }
    }

    void Update ()
    {       
        _counter--;
        // While inactive, the poll checks whether the wait is over and a video is ready. While
        // active, it checks whether a new wait has begun so the button can be locked again.
        if (_counter <= 0 && !_hasNotif)
        {
            _localTime = DailyManager.Instance.RouletteTimeLeft();
            if (_localTime.Ticks == 0 && !_hasNotif)
            {
                checkVideoAvailable();
            }
            _counter = 60 * 10;
        }
        else if (_counter <= 0)
        {
            _localTime = DailyManager.Instance.RouletteTimeLeft();
            if (_localTime.Ticks > 0)
            {
                setWaitingState();
            }
            _counter = 60 * 10;
        }

        // The timer coroutine sets _didRunTimer on its first step, so this fires only for an
        // instance that has not counted down since Start.
        if (DidSpin && !_didRunTimer)
        {
            setWaitingState();
        }
    }

    void checkVideoAvailable()
    {
        if (this.gameObject.GetComponent<AppAds>().IsVideoReady() && !_hasNotif)
        {
            setActiveState();
        }
    }

    void setActiveState()
    {
        // With no spins left the button is neither enabled nor flagged. The label and
        // GenericButton are still refreshed, so a tap reaches the no-spins popup.
        if (!_hasNotif && DailyManager.Instance.CurrentRoulette > 0)
        {
            _hasNotif = true;
            this.gameObject.GetComponent<NotifIconHandler>().AddIcon();
            this.gameObject.GetComponent<Button>().interactable = true;
        }

        this.gameObject.GetComponentInChildren<Text>().text 
            = LocalizableText.getLocalTextAt("roulette_active") + "\n" + DailyManager.Instance.CurrentRoulette + "/3";
        if (this.gameObject.GetComponent<GenericButton>() == null)
        {
            this.gameObject.AddComponent<GenericButton>();
        }
    }

    void setWaitingState()
    {
        _hasNotif = false;
        // This label is overwritten by the waiting label a few lines below.
        this.gameObject.GetComponentInChildren<Text>().text 
            = LocalizableText.getLocalTextAt("roulette_active") + "\n" + DailyManager.Instance.CurrentRoulette + "/3";
        this.gameObject.GetComponent<Button>().interactable = false;
        Destroy(this.gameObject.GetComponent<GenericButton>());
        Destroy(this.gameObject.GetComponent<EventTrigger>());
        this.gameObject.GetComponent<NotifIconHandler>().RemoveIcon();

        _localTime = DailyManager.Instance.RouletteTimeLeft();

        // When DailyManager reports no wait, a four-hour countdown is shown instead.
        if (_localTime.Ticks == 0)
        {
            _localTime = new TimeSpan(4,0,0);
        }
        string time
            = _localTime.Hours + ":" + _localTime.Minutes.ToString ("D2") + ":" + _localTime.Seconds.ToString ("D2");
        gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("roulette_waiting") + "\n" + time;

        StartCoroutine(timer());
    }

    public void DoActivateRoulette()
    {
        if (_hasNotif)
        {
            // adWatchSuccess receives the video's result. The flag is cleared at once, so further
            // taps go to the popup branch until the next poll.
            this.gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 3);

            this.gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
            _hasNotif = false;
            _counter = 60 * 10;
        }
        else
        {
            // No spins left gets its own popup. In every other case the no-ads popup is shown and
            // the failure is logged.
            if (DailyManager.Instance.CurrentRoulette == 0)
            {
                GameObject container = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), new Vector3(0, 0, -40), new Quaternion());
                container.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
                container.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("roulette_no_spins"), LocalizableText.getLocalTextAt("roulette_no_spins_mes"));
                container.GetComponent<PopupConfirmHandler>().SetCancelOut(true);
                container.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);

                FeedbackManager.Instance.NotifWarning();
            }
            else
            {
                GameObject container = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
                container.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
                container.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_noads_title"), LocalizableText.getLocalTextAt("popup_noads_mes"));
                container.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);

                AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatButtonAds + " " + 0, "Unity");
                FeedbackManager.Instance.NotifWarning();
            }
        }
    }

    /// <summary>
    /// On success, the spin is recorded and the button is locked into its countdown. DidSpin is set
    /// after setWaitingState, so this instance's timer has already started. Either outcome clears
    /// the flag and restarts the 600-frame poll.
    /// </summary>
    private void adWatchSuccess(bool didSucceed)
    {
        if (didSucceed)
        {
            Trace.Log("[AdHandler] REWARD SUCCESS");

            DailyManager.Instance.RouletteShow();

            FeedbackManager.Instance.NotifSuccess();

            setWaitingState();

            DidSpin = true;
        }
        else
        {
            Trace.Log("[AdHandler] REWARD FAILED");
        }

        this.gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
        _hasNotif = false;
        _counter = 60 * 10;
    }

    /// <summary>
    /// True while a spin can be started by watching a video.
    /// </summary>
    public bool IsReady()
    {
        return _hasNotif;
    }
}
