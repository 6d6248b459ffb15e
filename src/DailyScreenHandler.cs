/*
 * Runs the daily screen. On start it applies DailyManager's day resets and then reads the login
 * and quest statuses, opening the daily login popup when the player has not logged in this day and
 * setting the notification icons. A one-second coroutine keeps the last-online text and the icons
 * current. Each button handler calls DailyManager and then checks the icons again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyScreenHandler : MonoBehaviour {

    private Text _lastOnline;
    
    private void Start ()
    {        
        // Resets run before the status checks below so that the checks compare against the current
        // day.
        DailyManager.Instance.CheckDailyResets();
        _lastOnline = gameObject.transform.Find("Last").GetComponent<Text>();

        StartCoroutine(clock());
        
        // checkLogin runs before checkNotifs, so the icons reflect any status change the login
        // update makes.
        checkLogin();
        checkNotifs();
    }

    private void checkLogin()
    {
        if (DailyManager.Instance.DidDailyLogin != LoginStatus.LoggedInThisDay)
        {
            DailyManager.Instance.UpdateDailyLogin();
            DailyManager.Instance.PopupDailyLogin();
        }
    }

    private void checkNotifs()
    {
        if (DailyManager.Instance.DidDailyLogin != LoginStatus.LoggedInThisDay)
        {
	        gameObject.transform.Find("DailyLogin").GetComponent<NotifIconHandler>().RemoveIcon();
	        gameObject.transform.Find("DailyLogin").GetComponent<NotifIconHandler>().AddIcon();
        }
        else
        {
	        gameObject.transform.Find("DailyLogin").GetComponent<NotifIconHandler>().RemoveIcon();
        }

        // The quests icon shows while any of the collect, endless or story statuses is something
        // other than LoggedInThisDay.
        if (DailyManager.Instance.DidDailyCollect != LoginStatus.LoggedInThisDay || 
            DailyManager.Instance.DidDailyEndless != LoginStatus.LoggedInThisDay || 
            DailyManager.Instance.DidDailyStory != LoginStatus.LoggedInThisDay)
        {
	        gameObject.transform.Find("DailyQuests").GetComponent<NotifIconHandler>().RemoveIcon();
	        gameObject.transform.Find("DailyQuests").GetComponent<NotifIconHandler>().AddIcon();
        }
        else
        {
	        gameObject.transform.Find("DailyQuests").GetComponent<NotifIconHandler>().RemoveIcon();
        }
    }

    private IEnumerator clock()
    {
        // Ticks once per second, refreshing the text and icons until the coroutine stops with the
        // object.
        while (gameObject != null)
        {
            _lastOnline.text = LocalizableText.getLocalTextAt("daily_last") + "\n" + DailyManager.Instance.GetNetworkTimeSaved();

            checkNotifs();
            
            yield return new WaitForSeconds(1);
        }
    }

    public void DoNews()
    {
	    var popup = (GameObject) Instantiate(AssetManager.Instance.Load("NewsFeed/PopupNewsFeed"), Vector3.zero,
		    new Quaternion());
	    popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
	    popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
	    popup.GetComponent<PopupConfirmHandler>().SetCancelOut(true);
    }

    public void DoWhatsNew()
    {
	    gameObject.GetComponent<WhatsNew>().Popup();
    }

    public void DoLogins()
    {
        DailyManager.Instance.UpdateDailyLogin();
        DailyManager.Instance.PopupDailyLogin();
        checkNotifs();
    }

    public void DoQuests()
    {
        DailyManager.Instance.PopupDailyQuests(true);
        checkNotifs();
    }

    public void DoRoullete()
    {
        DailyManager.Instance.RouletteShow();
        checkNotifs();
    }
}
