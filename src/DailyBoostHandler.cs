/*
 * Controls a coin-boost button that grants a boost for watching a rewarded video. While
 * DailyManager reports a boost still running, the button is locked and its label shows the games
 * left. Otherwise Update polls ad readiness and flags the button with a notification icon.
 * DoActivateBoost plays the ad while flagged and pauses game time when a GamePauseHandler exists.
 * adWatchSuccess then resets the boost, shows a popup whose callbacks resume time, and locks the
 * button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DailyBoostHandler : MonoBehaviour 
{
    /// <summary>
    /// Frames until the first readiness poll. Later polls come every 180 frames, or 300 after an
    /// ad.
    /// </summary>
    private int _counter = 150;

    private bool _hasNotif;
    private bool _inMainMenu;

    void Start () 
    {
        // Outside the main menu the locked button is hidden and the idle button pops in.
        _inMainMenu = SceneManager.GetActiveScene().name == "MainMenu";
        _hasNotif = false;
        // GetGameBoostWillReset returning false means a boost is still active, so the button
        // starts locked.
        if (!DailyManager.Instance.GetGameBoostWillReset())
        {
            setActiveState();
            Debug.Log("BOOST ACTIVE " + DailyManager.Instance.GetRemainingGameBoosts());
        }
        else
        {
            Debug.Log("BOOST INACTIVE " + DailyManager.Instance.GetRemainingGameBoosts());
            if (!_inMainMenu)
            {
                // Scales from zero to full size over one second.
                GOMacros.SetScale(gameObject, 0, 0, 0);
                LeanTween.scale(gameObject.transform.GetComponent<RectTransform>(), new Vector3(1,1,1), 1.0f);
            }
        }
    }

    void setActiveState()
    {
        if (!_inMainMenu)
        {
            this.gameObject.SetActive (false);
        }
        // The label and component changes run after a 0.032-second LeanTween delay.
        LeanTween.delayedCall (this.gameObject, 0.032f, () => {
            string word = " Games";
            // One remaining game uses the singular, as in "For the next 1 Game", while three give
            // "For the next 3 Games".
            if(DailyManager.Instance.GetRemainingGameBoosts() == 1)
            {
                word = " Game";
            }
            // Only English builds the sentence here. Other languages place the count between two
            // localized fragments.
            if (LocalizableText.getCurrentLanguage() == SystemLanguage.English.ToString())
            {
                this.gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("button_coinboost") + "\nFor the next " + DailyManager.Instance.GetRemainingGameBoosts() + word;
            } 
            else
            {
                this.gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("button_coinboost") + "\n" + LocalizableText.getLocalTextAt("button_boost_active1") + DailyManager.Instance.GetRemainingGameBoosts() + LocalizableText.getLocalTextAt("button_boost_active2");
            }
            // Locking removes the click handlers and the icon, so the button can't start another
            // ad while the boost runs.
            this.gameObject.GetComponent<Button>().interactable = false;
            Destroy(this.gameObject.GetComponent<GenericButton>());
            Destroy(this.gameObject.GetComponent<EventTrigger>());
            this.gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
        });
        
    }

    void Update ()
    {
        _counter--;
        // Polls only while unflagged and while no boost runs. Otherwise _counter keeps falling
        // below zero, so the check fires on the first frame these conditions hold again.
        if (_counter <= 0 && !_hasNotif && DailyManager.Instance.GetGameBoostWillReset())
        {
            _counter = 60 * 3;
            checkVideoAvailable();
        }
    }

    void checkVideoAvailable()
    {
        if (this.gameObject.GetComponent<AppAds>().IsVideoReady() && !_hasNotif)
        {
            _hasNotif = true;
            this.gameObject.GetComponent<NotifIconHandler>().AddIcon();
        }
    }

    public void DoActivateBoost()
    {
        if (_hasNotif)
        {
            // Game time is paused before the ad plays. It resumes through the success popup's
            // callbacks below, or directly when the ad does not succeed.
            this.gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 2);

            this.gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
            _hasNotif = false;
            _counter = 60 * 5;

            // Closes the popup only if this object also carries a PopupConfirmHandler.
            if (this.gameObject.GetComponent<PopupConfirmHandler>())
            {
                this.gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();
            }

            if (GamePauseHandler.Instance != null)
            {   
                GamePauseHandler.Instance.PauseGameTime(true);
                GamePauseHandler.Instance.WillWatchAd(true);
            }
        }
        else
        {
            // No video is ready, so this shows the no-ads popup, logs the failure under the boost
            // category and plays warning feedback.
            GameObject container = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
            container.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
            container.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_noads_title"), LocalizableText.getLocalTextAt("popup_noads_mes"));
            container.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);

            AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatBoostAds, "Unity");
            FeedbackManager.Instance.NotifWarning();
        }
    }

    /// <summary>
    /// On success, both popup buttons resume game time, so the game stays paused until the player
    /// dismisses the popup. On failure, time resumes at once. Either way the flag is cleared and
    /// polling restarts after 300 frames.
    /// </summary>
    private void adWatchSuccess(bool didSucceed)
    {
        if (didSucceed)
        {
            Trace.Log("[AdHandler] REWARD SUCCESS");
            GameObject container = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
            container.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
            container.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_boost_title"), LocalizableText.getLocalTextAt("popup_boost_mes"));
            container.GetComponent<PopupConfirmHandler>().SetCallBacks(unpause, unpause);

            // The boost is reset before setActiveState, so the label reads the new remaining-games
            // count.
            DailyManager.Instance.ResetGameBoost();
            AnalyticsManager.Instance.LogBoostTime(DailyManager.Instance.GetGameBoostHour());
            setActiveState();

            FeedbackManager.Instance.NotifSuccess();
        }
        else
        {
            Trace.Log("[AdHandler] REWARD FAILED");
            unpause();
        }

        this.gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
        _hasNotif = false;
        _counter = 60 * 5;
    }

    /// <summary>
    /// Without a GamePauseHandler nothing was paused in DoActivateBoost, so nothing resumes.
    /// </summary>
    void unpause()
    {
        if (GamePauseHandler.Instance != null)
        {   
            GamePauseHandler.Instance.PauseGameTime(false);
        }
    }
}
