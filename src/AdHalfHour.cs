/*
 * Drives a reward button that, after a watched ad, stays disabled for a waiting period kept by
 * DailyManager and shows a countdown. setWaitingState disables the button, strips its
 * GenericButton and EventTrigger and starts the timer coroutine, which restores the button when
 * the time runs out. While no wait is active, Update polls for a ready video every 180 frames.
 * During a wait it re-applies the waiting state every 7200 frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;


public class AdHalfHour : MonoBehaviour
{

	private int _counter = 120;

	private bool _hasNotif;

	private bool _isWaiting;

	void Start()
	{
		_hasNotif = false;
		// Clears an expired wait before asking whether one is still active.
		DailyManager.Instance.CheckHalfAdsReset();
		if (DailyManager.Instance.IsHalfAdsWaiting())
		{
			setWaitingState();
		}
	}

	IEnumerator timer()
	{
		while (DailyManager.Instance.IsHalfAdsWaiting())
		{
			TimeSpan timeLeft = DailyManager.Instance.HalfAdsTimeLeft();

			// This fires once no whole hours, minutes or seconds remain. It then restores the
			// button, re-adding the GenericButton that setWaitingState destroyed.
			if (timeLeft.Hours <= 0 && timeLeft.Minutes <= 0 && timeLeft.Seconds <= 0)
			{
				DailyManager.Instance.CheckHalfAdsReset();
				checkVideoAvailable();
				gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("main_video");
				gameObject.GetComponent<Button>().interactable = true;
				gameObject.AddComponent<GenericButton>();
				break;
			}
			else
			{
				// Only minutes and seconds appear, zero-padded, so 4 min 7 s reads "04 : 07".
				string label = timeLeft.Minutes.ToString("D2") + " : " + timeLeft.Seconds.ToString("D2");
				gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("button_next_ad") + "\n" + label;
			}
			// The label refreshes once per second until the wait ends.
			yield return new WaitForSeconds(1);
		}
	}

	void Update()
	{
		_counter--;

		if (_counter <= 0 && !_hasNotif && !DailyManager.Instance.IsHalfAdsWaiting())
		{
			_counter = 180;

			checkVideoAvailable();
		}
		else if (_counter <= 0 && DailyManager.Instance.IsHalfAdsWaiting())
		{
			// This runs when the countdown expires during a wait: the waiting state and its timer
			// coroutine are applied again.
			DailyManager.Instance.CheckHalfAdsReset();
			setWaitingState();
			_counter = 7200;
		}
	}

	private void checkVideoAvailable()
	{
		if (gameObject.GetComponent<AppAds>().IsVideoReady())
		{
			if (!_hasNotif)
			{
				_hasNotif = true;
				gameObject.GetComponent<NotifIconHandler>().AddIcon();
			}
		}
	}

	private void setWaitingState()
	{
		_hasNotif = false;
		gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("main_video");
		gameObject.GetComponent<Button>().interactable = false;
		Destroy(gameObject.GetComponent<GenericButton>());
		Destroy(gameObject.GetComponent<EventTrigger>());
		gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
		StartCoroutine(timer());
	}




	//BUTTON CALLBACKS
	public void DoActivateHalfAds()
	{
		// The ad plays only if a ready video was already found by polling; otherwise a notice
		// popup opens instead.
		if (_hasNotif)
		{
			gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 3);
	
			gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
			_hasNotif = false;
			_counter = 300;
		}
		else
		{

			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_noads_title"), LocalizableText.getLocalTextAt("popup_noads_mes"));
			popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null,null);
			// Logs the failure as the category followed by " 0".
			AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatButtonAds + " " + 0, "Unity");
			FeedbackManager.Instance.NotifWarning();
		}


	}

	private void adWatchSuccess(bool didSucceed)
	{
		if (didSucceed)
		{
			Trace.Log("[AdHandler] REWARD SUCCESS");
			SaveManager.Instance.AddCoins(100);
			AnalyticsManager.Instance.LogSessionCoins(100, 3, GameManager.Instance.GetGameModeLevel());
			Camera.main.GetComponent<UISceneHandler>().UpdateCoins(100);
			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_freecoins_title"), LocalizableText.getLocalTextAt("popup_ads_half"));
			popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null,null);
			// ActivateHalfAds starts the wait that IsHalfAdsWaiting reports, so setWaitingState
			// right after shows the countdown.
			DailyManager.Instance.ActivateHalfAds();
			setWaitingState();
			FeedbackManager.Instance.NotifSuccess();
		}
		else
		{
			Trace.Log("[AdHandler] REWARD FAILED");
		}
		gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
		_hasNotif = false;
		// 300 frames later, Update either polls again or, if a wait began, re-applies the waiting
		// state.
		_counter = 300;

		
	}



}
