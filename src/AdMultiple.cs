/*
 * Plays a chain of rewarded videos back to back and pays coins by how many finished.
 * DoTryMultipleAds sets the target count and starts waitForVideoAndPlay, which waits for the next
 * ready video and plays it with nextAd as its result handler. nextAd then starts the next wait,
 * finishes through onAdsSuccess or stops through onAdsFailed. Both endings stop the spinner, pay
 * coins, show a popup and close this object's popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AdMultiple : MonoBehaviour
{

	private int _current;
	private int _max;
	private AppAds _adComponent;
	private GameObject _spinner;

	/// <summary>
	/// 60 * 30 gives 1800 frame waits, about 30 seconds at 60 frames per second. It is set only
	/// here, so it counts down across every wait in this component's life.
	/// </summary>
	private int _networkTimeout = 60  * 30;

	Dictionary<int, int> _rewards;

	void Start()
	{
		_current = 0;
		_max = 1;
		_adComponent = gameObject.GetComponent<AppAds>();
		_spinner = gameObject.transform.Find("Spinner").gameObject;
		_rewards = new Dictionary<int, int>();
		// Maps a count of finished ads to coins; only 0, 1, 3 and 5 are keys, and _max indexes
		// this map when coins are paid.
		_rewards[0] = 0;
		_rewards[1] = 100;
		_rewards[3] = 400;
		_rewards[5] = 700;
	}


	public void DoTryMultipleAds(int i)
	{
		_max = i;
		_current = 0;
		startShowAds();
	}


	private void startShowAds()
	{
		startSpinner();
		StartCoroutine(waitForVideoAndPlay());
	}

	private void nextAd(bool success)
	{
		if (success)
		{
			_current++;
			if (_current < _max)
			{
				StartCoroutine(waitForVideoAndPlay());
			}
			else
			{
				onAdsSuccess();
			}
		}
		else
		{
			onAdsFailed();
		}
	}


	IEnumerator waitForVideoAndPlay()
	{

		// Three end-of-frame yields pass before polling begins.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Debug.Log("WAITING FOR NEXT VIDEO AD");
		bool adsFailed = false;
		while (!_adComponent.IsVideoReady())
		{
			yield return new WaitForEndOfFrame();
			_networkTimeout--;
			// Once the frame budget runs out, the chain ends as a failure.
			if (_networkTimeout == 0)
			{
				adsFailed = true;
				break;
			}
		}
		if (adsFailed)
		{
			onAdsFailed();
		}
		else
		{
			
		    _adComponent.ShowVideoAd(nextAd, 3);
            
		}
		


		Debug.Log("[AdHandler] PLAYING NEXT VIDEO AD");
	}

	private void startSpinner()
	{
		if (_spinner != null)
		{
			_spinner.SetActive(true);
		}
	}

	private void endSpinner()
	{
		if (_spinner != null)
		{
			_spinner.SetActive(false);
		}
	}


	private void addCoins()
	{
		Trace.Log("[AdHandler] REWARD SUCCESS");
		// The payout is looked up by _max, so asking for 3 ads and finishing them pays 400 coins.
		SaveManager.Instance.AddCoins(_rewards[_max]);
		AnalyticsManager.Instance.LogSessionCoins(_rewards[_max], 4, GameManager.Instance.GetGameModeLevel());
		Camera.main.GetComponent<UISceneHandler>().UpdateCoins(_rewards[_max]);
	}

	private void onAdsSuccess()
	{
		endSpinner();

		//give coins
		addCoins();


		GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_freecoins_title"), LocalizableText.getLocalTextAt("reward_coins1") + _rewards[_max] + LocalizableText.getLocalTextAt("reward_coins2"));

		gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();

		// A full success starts both the multi-ads and half-hour waits.
		DailyManager.Instance.ActivateMultiAds();
		DailyManager.Instance.ActivateHalfAds();
		FeedbackManager.Instance.NotifSuccess();

	}

	private void onAdsFailed()
	{
		endSpinner();

		AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatButtonAds + " " + _max, "Unity");

		// Rounds the finished count down to a paid tier. Asking for 5 with 4 finished gives _max 3
		// and 400 coins, 2 finished gives 1 and 100 coins, and none gives 0 coins.
		if (_current == 0)
		{
			_max = 0;
		}
		else if (_current >= 5)
		{
			_max = 5;
		}
		else if (_current >= 3)
		{
			_max = 3;
		}
		else if (_current >= 1)
		{
			_max = 1;
		}

		//give coins
		addCoins();

		GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_freecoins_title"),
		                                                  LocalizableText.getLocalTextAt("popup_ads_multi_stop") + LocalizableText.getLocalTextAt("reward_coins1") +
		                                                  _rewards[_max] + LocalizableText.getLocalTextAt("reward_coins2"));

		gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();
		// The half-hour wait starts only when some coins were paid.
		if (_max != 0)
		{
		    DailyManager.Instance.ActivateHalfAds();
		}
		
		FeedbackManager.Instance.NotifWarning();

	}


	// Update is called once per frame
	void Update()
	{

	}
}
