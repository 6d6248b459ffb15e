/*
 * Polls this object's AppAds for a ready rewarded video and shows a notification icon once one is
 * ready. Pressing the button then plays the ad, or opens a no-ads popup when nothing is ready.
 * _counter is a frame countdown between polls, and _hasNotif both stops polling and decides what a
 * press does.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;



public class AdButtonHandler : MonoBehaviour
{

	private int _counter = 30;

	private bool _hasNotif;

	void Start()
	{
		checkVideoAvailable();
	}

	void OnEnable()
	{
		// Zeroing the countdown makes the first Update after enabling poll at once, and the scale
		// is reset because OnWatch shrinks the button to zero.
		_counter = 0;

		GOMacros.SetScale(gameObject, 1f, 1f, 1f);
	}

	void Update()
	{
		_counter--;

		if (_counter <= 0 && !_hasNotif)
		{
			// While no ad is ready, polling repeats every 15 frames.
			_counter = 15;

			checkVideoAvailable();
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



	//BUTTON CALLBACKS
	public void OnWatch()
	{
		if (_hasNotif)
		{
			gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 3);

			gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
			_hasNotif = false;
			// 3600 frames pass before the next poll.
			_counter = 3600;
			FeedbackManager.Instance.NotifWarning();
			LeanTween.cancel(gameObject);
			LeanTween.scale(gameObject.GetComponent<RectTransform>(), Vector3.zero, 1f);
		}
		else
		{
			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_noads_title"), LocalizableText.getLocalTextAt("popup_noads_mes"));
			popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null,null);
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
			FeedbackManager.Instance.NotifSuccess();
			
		}
		else
		{
			Trace.Log("[AdHandler] REWARD FAILED");
		}
		// Success and failure both clear the icon and flag and restart the 3600-frame wait.
		gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
		_hasNotif = false;
		_counter = 3600;
	}

	private void destroyDelegates()
	{
	}


}
